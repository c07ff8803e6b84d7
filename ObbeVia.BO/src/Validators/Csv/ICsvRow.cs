namespace ObbeVia.BO.Validators.Csv
{
    /// <summary>Uniform column access into a parsed CSV row (0-based index).</summary>
    public interface ICsvRow
    {
        /// <summary>
        /// col is 0-based and is meant to be below ColumnCount.
        /// </summary>
        string Get(int col);
        int ColumnCount { get; }
    }
}
