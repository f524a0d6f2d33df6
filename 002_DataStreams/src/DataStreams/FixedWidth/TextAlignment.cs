namespace DataStreams.FixedWidth
{
	/// <summary>
	/// Alignment of a value in a fixed-width column; the padding fills the other side.
	/// </summary>
	public enum TextAlignment
	{
		Left,
		Right
	}
}
