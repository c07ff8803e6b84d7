using System.Text.Json;

namespace ObbeVia.Win.Services;

/// <summary>
/// Stores the main window's position, size and maximized state as JSON per user under roaming
/// application data.
/// </summary>
public static class WindowStateService
{
    public class WindowStateData
    {
        public int X { get; set; }
        public int Y { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public bool Maximized { get; set; }
    }

    private static string GetStateFilePath()
    {
        string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ObbeVia");
        Directory.CreateDirectory(folder);
        return Path.Combine(folder, "obbevia.windowstate.json");
    }

    /// <summary>
    /// Returns null when the file is missing or unreadable.
    /// </summary>
    public static WindowStateData? Load()
    {
        try
        {
            string path = GetStateFilePath();
            if (!File.Exists(path))
                return null;

            return JsonSerializer.Deserialize<WindowStateData>(File.ReadAllText(path));
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// A state that cannot be written stays unsaved.
    /// </summary>
    public static void Save(WindowStateData state)
    {
        try
        {
            File.WriteAllText(GetStateFilePath(), JsonSerializer.Serialize(state, new JsonSerializerOptions { WriteIndented = true }));
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// At least 120×30 pixels of the window must lie in the working area of one screen.
    /// </summary>
    public static bool IsVisibleOnAnyScreen(Rectangle bounds)
    {
        foreach (Screen screen in Screen.AllScreens)
        {
            Rectangle intersection = Rectangle.Intersect(screen.WorkingArea, bounds);
            if (intersection.Width >= 120 && intersection.Height >= 30)
                return true;
        }
        return false;
    }
}
