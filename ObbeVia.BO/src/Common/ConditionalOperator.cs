/*
 * Operators a conditional check can name; no behaviour is attached here.
 */
namespace ObbeVia.BO.Common
{
    public enum ConditionalOperator
    {
        Gleich,
        Ungleich,
        Groesser,
        Kleiner,
        GroesserGleich,
        KleinerGleich,
        Leer,
        NichtLeer,
    }
}
