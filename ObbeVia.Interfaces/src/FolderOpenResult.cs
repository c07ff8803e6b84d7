/*
 * Carries whether a folder can be opened, what to open and what to display.
 */
namespace ObbeVia.Interfaces;

public class FolderOpenResult
{
    public bool IsAvailable { get; set; }
    public string PathToOpen { get; set; } = "";
    public string DisplayPath { get; set; } = "";
}
