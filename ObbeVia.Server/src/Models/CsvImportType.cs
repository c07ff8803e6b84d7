/*
 * Two CSV import kinds; Healthy is the default value 0.
 */
namespace ObbeVia.Server.Models;

public enum CsvImportType
{
    Healthy,

    Suspicious,
}
