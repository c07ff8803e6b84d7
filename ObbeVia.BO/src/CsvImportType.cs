/*
 * Names the three kinds of CSV import.
 */
namespace ObbeVia.BO;

public enum CsvImportType
{
    /// <summary>
    /// Healthy has underlying value 0, so it is the default for an unset CsvImportType.
    /// </summary>
    Healthy,
    Abnormal,
    Colleagues
}
