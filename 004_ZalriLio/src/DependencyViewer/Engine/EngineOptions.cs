using System;
using System.Xml;

namespace ZalriLio.DependencyViewer.Engine
{
	/// <summary>
	/// This type supports the ZalriLio.DependencyViewer.Engine infrastructure and is not intended to be used directly from your code.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class EngineOptions { 
		private const String ELEMENT_ENGINEOPTIONS = "EngineOptions";
		private const String ELEMENT_INCLUDEFOREIGNKEYS = "IncludeForeignKeys";
		private const String ELEMENT_INCLUDECHECKCONSTRAINTS = "IncludeCheckConstraints";
		private const String ELEMENT_INCLUDEDEFAULTS = "IncludeDefaults";

		/// <summary>
		/// Default constructor. Sets all members to true (the default).
		/// </summary>
		public EngineOptions() { }

		/// <summary>
		/// Constructor that reads the options from XML
		/// </summary>
		/// <param name="reader">The XML reader from which to read the options</param>
		public EngineOptions(XmlReader reader) { 			 
			// Elements are read strictly in order: EngineOptions, then IncludeForeignKeys,
			// IncludeCheckConstraints and IncludeDefaults, each parsed by Boolean.Parse, so
			// reordered, missing or non-boolean elements throw.
			reader.ReadStartElement(ELEMENT_ENGINEOPTIONS);
			// Only these three flags are read; IncludeFileGroups, IncludeUsers and
			// IncludeOwnerDependencies keep their true defaults after loading.
			IncludeForeignKeys = Boolean.Parse(reader.ReadElementString(ELEMENT_INCLUDEFOREIGNKEYS));
			IncludeCheckConstraints = Boolean.Parse(reader.ReadElementString(ELEMENT_INCLUDECHECKCONSTRAINTS));
			IncludeDefaults = Boolean.Parse(reader.ReadElementString(ELEMENT_INCLUDEDEFAULTS));
			reader.ReadEndElement();
		} 

		/// <summary>
		/// Indicates if foreign keys should be included
		/// </summary>
		public bool IncludeForeignKeys { get; set; } = true;

		/// <summary>
		/// Indicates if check constraints should be included
		/// </summary>
		public bool IncludeCheckConstraints { get; set; } = true;

		/// <summary>
		/// Indicates if default constraints should be included
		/// </summary>
		public bool IncludeDefaults { get; set; } = true;

		/// <summary>
		/// Indicates if filegroups should be included
		/// </summary>
		public bool IncludeFileGroups { get; set; } = true;

		/// <summary>
		/// Indicates if users should be included
		/// </summary>
		public bool IncludeUsers { get; set; } = true;

		/// <summary>
		/// Indicates if dependencies of owners should be included
		/// </summary>
		public bool IncludeOwnerDependencies { get; set; } = true;

		/// <summary>
		/// Should all constraints be ignored when building the database dependency structure?
		/// </summary>
		public bool IgnoreAllConstraints { 
			// True only when all three constraint flags are false; a mix such as only foreign keys
			// off reads as false.
			get { return !IncludeForeignKeys && !IncludeCheckConstraints && !IncludeDefaults; }
			// Setting true clears all three flags and setting false turns them all back on,
			// whatever they were before.
			set {
				IncludeForeignKeys = !value;
				IncludeCheckConstraints = !value;
				IncludeDefaults = !value;
			}
		}

		/// <summary>
		/// Create a new instance of the EngineOptions class from XML.
		/// </summary>
		/// <param name="reader">The Xml reader from which to read the options.</param>
		/// <returns>An instance of the EngineOptions class.</returns>
		public static EngineOptions FromXml(XmlReader reader) { 
			return new EngineOptions(reader);
		}

		/// <summary>
		/// Write the EngineOptions as XML.
		/// </summary>
		public void ToXml(XmlWriter writer) { 
			// Writes the same three elements in the same order the XML constructor reads them, so
			// the two must change together; the other three flags are not written.
			writer.WriteStartElement(ELEMENT_ENGINEOPTIONS);
			writer.WriteElementString(ELEMENT_INCLUDEFOREIGNKEYS, IncludeForeignKeys.ToString());
			writer.WriteElementString(ELEMENT_INCLUDECHECKCONSTRAINTS, IncludeCheckConstraints.ToString());
			writer.WriteElementString(ELEMENT_INCLUDEDEFAULTS, IncludeDefaults.ToString());
			writer.WriteEndElement();
		} 
	} 
}
