/*
 * Records one CSV import: its file name, type, optional timestamp and update flag, plus counters
 * for rows imported, mailed, printed and returned, and for those mailed or printed later.
 */
namespace ObbeVia.BO;

public class CsvImport
{
    public int         CsvImportID   { get; set; }
    public DateTime?   ImportDateTime{ get; set; }
    public string      FileName      { get; set; } = string.Empty;
    public CsvImportType ImportType  { get; set; }
    public bool        updated       { get; set; }
    public int         imported      { get; set; }
    public int         mailed        { get; set; }
    public int         printed       { get; set; }
    public int         returned      { get; set; }
    public int         mailedLater   { get; set; }
    public int         printedLater  { get; set; }
}
