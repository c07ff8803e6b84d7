namespace ObbeVia.Shared.Services
{
    /// <summary>
    /// Art einer Benachrichtigung; bestimmt Farbe und Symbol der Anzeige.
    /// </summary>
    public enum ToastType
    {
        Info,
        Success,
        Warning,
        Error
    }

    /// <summary>
    /// Inhalt einer Benachrichtigung (Titel, Text, Art).
    /// </summary>
    public class ToastOption
    {
        public string Title { get; set; } = string.Empty;

        public string Content { get; set; } = string.Empty;

        public ToastType Type { get; set; } = ToastType.Info;
    }

    /// <summary>
    /// Vermittelt Benachrichtigungen von den Seiten an den ToastHost im MainLayout. Als Singleton
    /// registriert; die Ereignisse können auf beliebigen Threads ausgelöst werden, der Host wechselt
    /// selbst in den Renderer-Kontext.
    /// </summary>
    public class ToastService
    {
        public event Action<ToastOption>? ShowToastTrigger;

        public event Action? HideToastsTrigger;

        public void ShowToast(ToastOption options)
        {
            ShowToastTrigger?.Invoke(options);
        }

        /// <summary>
        /// Blendet alle gerade angezeigten Benachrichtigungen aus.
        /// </summary>
        public void HideToasts()
        {
            HideToastsTrigger?.Invoke();
        }
    }
}
