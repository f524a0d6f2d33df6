namespace ZalriLio.SQLCompare.Engine
{
	/// <summary>
	/// The way in which we should group tables in the data-compare view
	/// </summary>
	public enum DataCompareGroupingStyle
	{
		/// <summary>
		/// Tables are first grouped by type of comparison (common, right only, left only, etc)
		/// </summary>
		Comparison,

		/// <summary>
		/// Tables are shown as-is, flat, and ungrouped.
		/// </summary>
		Flat
	}
}
