/*
 * Field types for E-Post output, and the marker string that separates letters.
 */
namespace ObbeVia.BO
{
    public enum EPostFieldType
    {
        Seitentrenner,
        Absender,
        Empfaenger,
    }

    public static class EPostFields
    {
        public const string SeparatorMarker = "[[NeuerBrief]]";
    }
}
