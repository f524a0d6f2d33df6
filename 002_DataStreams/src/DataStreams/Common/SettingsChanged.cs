namespace DataStreams.Common
{
	/// <summary>
	/// The setting that a settings-changed notification is about.
	/// </summary>
	public enum SettingsChanged
	{
		CaseSensitive,
		HasHeaders
	}
}
