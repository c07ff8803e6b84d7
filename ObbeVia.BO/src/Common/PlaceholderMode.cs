namespace ObbeVia.BO.Common
{
    /// <summary>
    /// What a placeholder token covers within its source value. Whole = the entire value, First / Last = the first / last N characters.
    /// </summary>
    public enum PlaceholderMode
    {
        /// <summary>
        /// Whole is the default, and it is what TryParseModifier reports on failure.
        /// </summary>
        Whole,
        First,
        Last,
    }
}
