using Microsoft.AspNetCore.Components;
using ObbeVia.BO;
using ObbeVia.Interfaces;
using Syncfusion.Blazor.Grids;

namespace ObbeVia.Shared.Pages.Healthy
{
    /// <summary>
    /// Postfach der Versandadresse: listet die ungelesenen Mails (nur lesen, nicht beantworten),
    /// markiert sie als gelesen/ungelesen und leitet die markierten unverändert an die
    /// Antwortadresse der Praxis weiter.
    /// </summary>
    public partial class HealthyMailbox : ComponentBase
    {
        private const string MarkReadId = "markread";
        private const string MarkUnreadId = "markunread";
        private const string ForwardId = "forward";

        [Inject] private IObbeViaProxy Proxy { get; set; } = null!;
        [Inject] private IAppState AppState { get; set; } = null!;
        [Inject] private ToastService ToastService { get; set; } = null!;
        [Inject] private ILogService _logger { get; set; } = null!;

        private SfGrid<ImapMail>? _grid;
        private List<ImapMail> _mails = new();
        private string _emptyText = "Bitte warten... Die Mails werden abgerufen...";

        private readonly List<ContextMenuItemModel> _contextMenuItems = new()
        {
            new ContextMenuItemModel { Id = MarkReadId, Text = "als gelesen markieren", IconCss = "fa-sharp-duotone fa-light fa-envelope-open" },
            new ContextMenuItemModel { Id = MarkUnreadId, Text = "als ungelesen markieren", IconCss = "fa-sharp-duotone fa-light fa-envelope" },
            new ContextMenuItemModel { Id = ForwardId, Text = "an die Praxis weiterleiten", IconCss = "fa-sharp-duotone fa-light fa-share" },
        };

        protected override async Task OnInitializedAsync()
        {
            AppState.HelpURL = "Help/Mailbox";
            try
            {
                // Newest first, as in a mail program.
                _mails = (await Proxy.GetUnreadMailsAsync()).OrderByDescending(m => m.Date).ToList();
                _emptyText = "Es sind keine ungelesenen Mails vorhanden.";
            }
            catch (Exception ex)
            {
                _emptyText = "Die Mails konnten nicht abgerufen werden.";
                _logger.Log(MMLogLevel.Error, "Fehler beim Abrufen der ungelesenen Mails", ex.Message);
                ToastService.ShowToast(new ToastOption { Title = "Postfach nicht abrufbar", Content = ex.Message, Type = ToastType.Error });
            }
        }

        private static string Sender(ImapMail mail) =>
            string.IsNullOrEmpty(mail.FromDisplayName) ? mail.From : $"{mail.FromDisplayName} <{mail.From}>";

        private List<ImapMail> Selected => _grid?.SelectedRecords.ToList() ?? new();

        private void OnContextMenuOpen(ContextMenuOpenEventArgs<ImapMail> args)
        {
            // Only the entries that change something for the selected mails are offered.
            var selected = Selected;
            foreach (var item in args.ContextMenu.Items)
            {
                item.Hidden = item.Id switch
                {
                    MarkReadId => selected.All(m => m.IsRead),
                    MarkUnreadId => selected.All(m => !m.IsRead),
                    _ => false
                };
            }
        }

        private async Task OnContextMenuClicked(ContextMenuClickEventArgs<ImapMail> args)
        {
            var selected = Selected;
            if (selected.Count == 0)
                return;
            switch (args.Item.Id)
            {
                case MarkReadId:
                    await MarkAsync(selected, true);
                    break;
                case MarkUnreadId:
                    await MarkAsync(selected, false);
                    break;
                case ForwardId:
                    await ForwardAsync(selected);
                    break;
            }
        }

        /// <summary>
        /// Setzt oder entfernt das Gelesen-Flag. Die Mails bleiben in der Liste, bis das Postfach das
        /// nächste Mal geöffnet wird; bis dahin lässt sich das Markieren rückgängig machen.
        /// </summary>
        private async Task MarkAsync(List<ImapMail> mails, bool read)
        {
            try
            {
                await Proxy.MarkMailsAsync(mails.Select(m => m.UniqueId).ToArray(), ImapMailFlags.Seen, read);
                foreach (var mail in mails)
                {
                    mail.IsRead = read;
                    mail.Flags = read ? mail.Flags | ImapMailFlags.Seen : mail.Flags & ~ImapMailFlags.Seen;
                }
            }
            catch (Exception ex)
            {
                _logger.Log(MMLogLevel.Error, "Fehler beim Markieren der Mails", ex.Message);
                ToastService.ShowToast(new ToastOption { Title = "Markieren nicht möglich", Content = ex.Message, Type = ToastType.Error });
            }
            StateHasChanged();
        }

        /// <summary>
        /// Leitet die Mails unverändert an die Antwortadresse der Praxis weiter und merkt die
        /// Weiterleitung an den Mails in der Liste.
        /// </summary>
        private async Task ForwardAsync(List<ImapMail> mails)
        {
            ToastService.ShowToast(new ToastOption
            {
                Title = "Weiterleitung",
                Content = mails.Count == 1 ? "Die Mail wird an die Praxis weitergeleitet..." : $"{mails.Count} Mails werden an die Praxis weitergeleitet...",
                Type = ToastType.Info
            });
            try
            {
                var result = await Proxy.ForwardMailsToPracticeAsync(mails.Select(m => m.UniqueId).ToArray());
                foreach (var item in result.Items.Where(i => i.Success))
                {
                    var mail = mails.FirstOrDefault(m => m.UniqueId == item.UniqueId);
                    if (mail == null)
                        continue;
                    mail.IsForwarded = true;
                    mail.ForwardedAt = item.ForwardedAt;
                    mail.ForwardedTo = item.ForwardedTo;
                }

                if (result.FailedCount == 0)
                {
                    var to = result.Items.FirstOrDefault()?.ForwardedTo;
                    ToastService.ShowToast(new ToastOption
                    {
                        Title = "Weitergeleitet",
                        Content = (result.ForwardedCount == 1 ? "Die Mail wurde" : $"{result.ForwardedCount} Mails wurden") + $" an die Praxis ({to}) weitergeleitet.",
                        Type = ToastType.Success
                    });
                }
                else
                {
                    var reasons = string.Join(" ", result.Items.Where(i => !i.Success).Select(i => i.FailureReason).Distinct());
                    ToastService.ShowToast(new ToastOption
                    {
                        Title = "Weiterleitung fehlgeschlagen",
                        Content = $"{result.FailedCount} von {result.Items.Count} Mails konnten nicht weitergeleitet werden. {reasons}",
                        Type = ToastType.Error
                    });
                }
            }
            catch (Exception ex)
            {
                _logger.Log(MMLogLevel.Error, "Fehler beim Weiterleiten der Mails", ex.Message);
                ToastService.ShowToast(new ToastOption { Title = "Weiterleitung fehlgeschlagen", Content = ex.Message, Type = ToastType.Error });
            }
            StateHasChanged();
        }
    }
}
