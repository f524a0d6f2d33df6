namespace DataStreams.Common
{
	/// <summary>
	/// Handles a change to a reader's settings.
	/// </summary>
	public delegate void SettingsChangedEventHandler(SettingsChanged changed, object oldValue, object newValue);
}
