/*
 * Saves a window's X/Y position as indented JSON in ObbeVia/anmeldung.windowstate.json under the
 * user's roaming application data, creating the folder on demand. Load and Save catch every I/O
 * and JSON error and log a warning; Load then returns null, as it also does when no file exists.
 * IsVisibleOnAnyScreen decides whether given bounds overlap a screen's working area enough.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text.Json;
using System.Windows.Forms;

namespace ObbeVia.Anmeldung;

internal static class WindowPositionService
{
    public class WindowPositionData
    {
        public int X { get; set; }
        public int Y { get; set; }
    }

    private static string GetStateFilePath()
    {
        string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ObbeVia");
        if (!Directory.Exists(folder))
            Directory.CreateDirectory(folder);
        return Path.Combine(folder, "anmeldung.windowstate.json");
    }

    public static WindowPositionData? Load()
    {
        try
        {
            string path = GetStateFilePath();
            if (!File.Exists(path)) return null;

            string json = File.ReadAllText(path);
            return JsonSerializer.Deserialize<WindowPositionData>(json);
        }
        catch (Exception ex)
        {
            LogService.Log(MMLogLevel.Warning, "Fehler beim Laden der Fensterposition", ex);
            return null;
        }
    }

    public static void Save(WindowPositionData state)
    {
        try
        {
            string path = GetStateFilePath();
            string json = JsonSerializer.Serialize(state, new JsonSerializerOptions { WriteIndented = true });
            File.WriteAllText(path, json);
        }
        catch (Exception ex)
        {
            LogService.Log(MMLogLevel.Warning, "Fehler beim Speichern der Fensterposition", ex);
        }
    }

    /// <summary>
    /// Only save if window is visible on any screen
    /// </summary>
    public static bool IsVisibleOnAnyScreen(Rectangle bounds)
    {
        foreach (var screen in Screen.AllScreens)
        {
            var intersection = Rectangle.Intersect(screen.WorkingArea, bounds);
            // Bounds count as visible only if at least 120×30 pixels fall inside a single screen's
            // working area. For example, a strip only 100 pixels wide on every screen yields
            // false.
            if (intersection.Width >= 120 && intersection.Height >= 30)
                return true;
        }
        return false;
    }
}
