/*
 * Kind of manual change to a CSV cell: edited or deleted.
 */
namespace ObbeVia.BO.Common
{
    public enum CsvManualChangeType
    {
        CellEdit,
        CellDelete,
    }
}
