/*
 * Recognised CSV file layouts, with Unknown as the first, default value.
 */
namespace ObbeVia.BO.Validators.Csv
{
    public enum CsvFileVariant
    {
        Unknown,
        MammaSoftHealthy,
        MammaSoftAbnormal,
        QuadeNoHealthy,
        QuadeNoAbnormal,
        QuadeNoDoctorsSimple,
        QuadeNoDoctorsGrouped
    }
}
