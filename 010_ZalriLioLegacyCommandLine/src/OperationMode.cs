namespace ZalriLio.Legacy.CommandLine
{
	/// <summary>
	/// Output level; Normal is 0, so it is also the default value.
	/// </summary>
	public enum OperationMode
	{
		/// <summary>
		/// The guts of error and heart of operation reporting
		/// </summary>
		Normal = 0,
		/// <summary>
		/// Suppress error messages (unless it's a fatal client error), and non
		/// essential runtime messages (e.g. we've parsed your project..) 
		/// </summary>
		Quiet,
		/// <summary>
		/// More error messages than normal, possibly requiring a vastly different
		/// sort of input language, as well as verbose runtime output (Things are happening..)
		/// </summary>
		Verbose
	}
}
