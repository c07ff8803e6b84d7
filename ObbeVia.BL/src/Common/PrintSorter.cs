/*
 * Sorts records by postal code and then names, or by names alone, using caller-supplied key
 * selectors, so it works for any record type. All keys are compared with the current culture's
 * string rules. An optional tie-breaker key is applied last. Any other sorting value keeps the
 * source order.
 */
using ObbeVia.BO;

namespace ObbeVia.BL.Common
{
    public static class PrintSorter
    {
        /// <summary>
        /// Always returns a new list. LINQ ordering is stable, so records with equal keys keep
        /// their input order unless the tie-breaker separates them.
        /// </summary>
        public static List<T> Sort<T>(
            IEnumerable<T> source,
            DocumentSorting sorting,
            Func<T, string> plz,
            Func<T, string> nachname,
            Func<T, string> vorname,
            Func<T, string>? tieBreaker = null)
        {
            switch (sorting)
            {
                case DocumentSorting.PlzNachnameVorname:
                    return AppendTieBreaker(
                                source.OrderBy(plz, StringComparer.CurrentCulture)
                                      .ThenBy(nachname, StringComparer.CurrentCulture)
                                      .ThenBy(vorname,  StringComparer.CurrentCulture),
                                tieBreaker)
                            .ToList();

                case DocumentSorting.NachnameVorname:
                    return AppendTieBreaker(
                                source.OrderBy(nachname, StringComparer.CurrentCulture)
                                      .ThenBy(vorname,  StringComparer.CurrentCulture),
                                tieBreaker)
                            .ToList();

                default:
                    return source.ToList();
            }
        }

        /// <summary>
        /// A null tie-breaker leaves the ordering as it is.
        /// </summary>
        private static IOrderedEnumerable<T> AppendTieBreaker<T>(IOrderedEnumerable<T> ordered, Func<T, string>? tieBreaker)
        {
            if (tieBreaker != null)
            {
                return ordered.ThenBy(tieBreaker, StringComparer.CurrentCulture);
            }

            return ordered;
        }
    }
}
