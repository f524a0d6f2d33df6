namespace ZalriLio.SQLCompare.Engine
{

	/// <summary>
	/// The available colours for grouping bars in the
	/// results section of the GUI.
	/// </summary>
	public enum GroupingBars : byte
	{
		/// <summary>
		/// Max is not a colour; it counts the real entries and can size per-bar arrays.
		/// </summary>
		OnlyInOne,
		OnlyInTwo,
		Different,
		Identical,
		Max
	}
}
