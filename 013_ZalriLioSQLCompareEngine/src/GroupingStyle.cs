namespace ZalriLio.SQLCompare.Engine
{
    /// <summary>
    /// The way in which we should group items in the results view
    /// </summary>
    public enum GroupingStyle
    {
        /// <summary>
        /// Items are first grouped by type of comparison (common, right only, left only, etc)
        /// </summary>
        Comparison,
        /// <summary>
        /// Items are grouped by type of object (stored procedure, user, etc)
        /// </summary>
        ObjectType,
        /// <summary>
        /// Items are shown as-is, flat, and ungrouped.
        /// </summary>
        Flat,
    }

}
