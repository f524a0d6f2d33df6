using System;
using System.Collections;

namespace DataStreams.Common
{
	public abstract partial class SpreadsheetReader
	{
		/// <summary>
		/// Takes in a loaded workbook and starts at the first record of its first sheet.
		/// </summary>
		internal void Load(WorkbookReaderBase workbook)
		{
			Workbook = workbook;
			Reset();
		}

		private void Settings_SettingsChanged(SettingsChanged changed, object oldValue, object newValue)
		{
			switch (changed)
			{
				case SettingsChanged.CaseSensitive:
					// Raised before the flag changes, so the new value comes from the event. The
					// header names are indexed again under the new comparison.
					Hashtable indexes = (bool)newValue ? new Hashtable() : new Hashtable(StringComparer.OrdinalIgnoreCase);
					for (int i = 0; i < headerState.HeaderTotal; i++)
					{
						string name = headerState.HeaderNames[i];
						if (name != null && name.Length > 0)
							indexes[name] = i;
					}
					headerState.HeaderIndexes = indexes;
					break;
				case SettingsChanged.HasHeaders:
					// The header row is taken or given back, so the sheet starts over.
					Reset();
					break;
			}
		}

		public partial class UserSettings
		{
			private SettingsChangedEventHandler	settingsChanged;
		}
	}
}
