/*
 * Summarises imported, mailing, printing and returned counts alongside the latest import's ID,
 * time, file name and type, and pairs a status text with a CSS class name.
 */
namespace ObbeVia.BO;

public class ImportInfo
{
    public int       imported        { get; set; }
    public int       mailing         { get; set; }
    public int       printing        { get; set; }
    public int       returned        { get; set; }
    public int       LastImportID    { get; set; }
    public DateTime? LastImportDateTime { get; set; }
    public string    LastImportFileName { get; set; } = string.Empty;
    public CsvImportType LastImportType { get; set; }
    /// <summary>
    /// Starts as "In Bearbeitung" with class "warning" until assigned.
    /// </summary>
    public string    Status          { get; set; } = "In Bearbeitung";
    public string    CssClass        { get; set; } = "warning";
}
