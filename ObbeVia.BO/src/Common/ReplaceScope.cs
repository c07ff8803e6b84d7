namespace ObbeVia.BO.Common
{
    /// <summary>
    /// SingleColumn comes first, so the narrower scope is the default.
    /// </summary>
    public enum ReplaceScope
    {
        /// <summary>Replace the token inside a single column.</summary>
        SingleColumn,

        /// <summary>Replace the token inside every column of the file.</summary>
        WholeFile,
    }
}
