namespace DataStreams.Csv
{
	/// <summary>
	/// How a text qualifier is escaped inside a qualified field.
	/// </summary>
	public enum EscapeMode
	{
		/// <summary>
		/// Two qualifiers in a row stand for one.
		/// </summary>
		Doubled,
		/// <summary>
		/// A backslash stands the character after it for itself.
		/// </summary>
		Backslash
	}
}
