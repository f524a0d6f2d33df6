using System;
using System.ComponentModel;
using System.Resources;
using System.Xml;
using ZalriLio.Util;

namespace ZalriLio.DependencyViewer.Engine.Reporting
{
    /// <summary>
    /// Implements the <see cref="IReporter" /> interface and is capable
    /// of outputting the dependency report contained within an Engine.DependencyViewerEngine as
    /// an Xml document.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class XmlReporter : AbstractReporter
    {
        // Miscellaneous info
        private static readonly ResourceManager s_Resources = new ResourceManager(typeof(XmlReporter));
        private const string MSG_COMMENT = "MSG_COMMENT";
        private const string MSG_COPYRIGHT = "MSG_COPYRIGHT";
        private const string MSG_WINDOWSAUTHENTICATION = "MSG_WINDOWSAUTHENTICATION";
        private const string MSG_SQLSERVERAUTHENTICATION = "MSG_SQLSERVERAUTHENTICATION";
        private const string MSG_NOTAPPLICABLE = "MSG_NOTAPPLICABLE";

        // Xml element names
        private const string ELEMENT_DEPENDENCYVIEWERREPORT = "DependencyViewerReport";
        private const string ELEMENT_CREATIONDATE = "CreationDate";
        private const string ELEMENT_CREATIONTIME = "CreationTime";
        private const string ELEMENT_COMMENT = "Comment";
        private const string ELEMENT_COPYRIGHT = "Copyright";
        private const string ELEMENT_SQLSERVERINSTANCE = "SqlServerInstance";
        private const string ELEMENT_NAME = "Name";
        private const string ELEMENT_VERSION = "Version";
        private const string ELEMENT_ISCASESENSITIVE = "IsCaseSensitive";
        private const string ELEMENT_DATABASE = "Database";
        private const string ELEMENT_AUTHENTICATIONMODE = "AuthenticationMode";
        private const string ELEMENT_USERNAME = "Username";
        private const string ELEMENT_OBJECT = "Object";
        private const string ELEMENT_TYPE = "Type";
        private const string ELEMENT_USES = "Uses";
        private const string ELEMENT_USEDBY = "UsedBy";
        private const string ELEMENT_UNRESOLVEDOBJECT = "UnresolvedObject";

        // Settings
        /// <summary>
        /// Gets/sets a boolean determining whether the dependencies of each object 
        /// shall be sorted before writing the dependency report. If <b>true</b>,
        /// dependencies which are to be written out during the report generation
        /// process are first of all sorted using the <see cref="IDependency"/> 
        /// implementation's sort semantics (by default, unresolved dependencies 
        /// come first, then going in alphabetical order according to the object 
        /// which is on the other end of the dependency). If <b>false</b>,
        /// dependencies which are to be written out during the report 
        /// generation process are written out in the order in which they
        /// are stored. Default value is <b>false</b>.
        /// </summary>
        public bool SortDependencies { get; set; }

        /// <summary>
        /// Event fired before reporting on a database object; cancelling it means that 
        /// the entire process will be omitted.
        /// </summary>
        public override event ReporterEventHandler ReportingObject;

        #region IReporter Members
        /// <summary>
        /// Creates a dependency report using the objects contained within engine and outputs
        /// it to the supplied XmlWriter object.
        /// </summary>
        /// <param name="engine">Engine.DependencyViewerEngine containing objects for which to report.</param>
        /// <param name="writer">XmlWriter to export the report to.</param>
        public override void Report(DependencyViewerEngine engine, XmlWriter writer)
        {
            writer.WriteStartElement(ELEMENT_DEPENDENCYVIEWERREPORT);

            // One timestamp feeds both date and time, so the two elements cannot straddle
            // midnight. Both use the current culture's long formats, so the text varies with the
            // machine's locale.
            DateTime timestamp = DateTime.Now;
            writer.WriteElementString(ELEMENT_CREATIONDATE, timestamp.ToLongDateString());
            writer.WriteElementString(ELEMENT_CREATIONTIME, timestamp.ToLongTimeString());
            // A missing resource key makes GetString return null, and WriteElementString then
            // writes an empty element.
            writer.WriteElementString(ELEMENT_COMMENT, s_Resources.GetString(MSG_COMMENT));
            writer.WriteElementString(ELEMENT_COPYRIGHT, s_Resources.GetString(MSG_COPYRIGHT));

            // Servers are written in the order the network's collection yields them; an engine
            // with no servers still produces a valid root with only the header elements.
            foreach (IServer server in engine.Network.Servers)
            {
                WriteServerReport(server, writer);
            }

            // Closes the root element but neither flushes nor closes the writer; the caller owns
            // the writer and must flush it.
            writer.WriteEndElement();
        }

        /// <summary>
        /// Creates a dependency report using the objects contained within engine and outputs
        /// it to the supplied TextWriter object.
        /// </summary>
        /// <param name="engine">Engine.DependencyViewerEngine containing objects for which to report.</param>
        /// <param name="writer">TextWriter to export the report to.</param>
        public override void Report(DependencyViewerEngine engine, System.IO.TextWriter writer)
        {
            // The XmlTextWriter wraps the caller's TextWriter and is never closed here, so the
            // TextWriter stays open for the caller.
            var xmlTextWriter = new XmlTextWriter(writer) {Formatting = System.Xml.Formatting.Indented};
            Report(engine, xmlTextWriter);
            xmlTextWriter.Flush();
        }

        #endregion

        private void WriteDependency(IDatabaseObjectWrapper otherEnd, XmlWriter writer)
        {
            // The element name tells the two ends apart: an UnresolvedDatabaseObject is written as
            // UnresolvedObject, anything else as Object, both carrying the server-qualified name.
            writer.WriteElementString(otherEnd is UnresolvedDatabaseObject ? ELEMENT_UNRESOLVEDOBJECT : ELEMENT_OBJECT, otherEnd.ServerQualifiedName);
        }

        /// <summary>
        /// Writes one Object element with its name, localised type, then a Uses list (targets of
        /// outgoing dependencies) and a UsedBy list (sources of incoming ones).
        /// </summary>
        private void WriteObjectReport(IDatabaseObjectWrapper obj, XmlWriter writer)
        {
            writer.WriteStartElement(ELEMENT_OBJECT);
            writer.WriteElementString(ELEMENT_NAME, obj.ServerQualifiedName);
            writer.WriteElementString(ELEMENT_TYPE, ObjectTypeHelper.GetI18nTypeString(obj.ObjectType));

            Dependencies deps = obj.OutgoingDependencies;
            // Uses is written only when the object has outgoing dependencies; if every one is
            // excluded below, an empty Uses element still appears.
            if (deps.Count > 0)
            {
                writer.WriteStartElement(ELEMENT_USES);

                // Sorting runs on the object's own collection, so with SortDependencies on, the
                // stored order stays changed after the report.
                if (SortDependencies)
                    deps.Sort();

                foreach (IDependency dep in deps)
                {
                    // The filter applies to the far end of each dependency, so hidden objects also
                    // vanish from other objects' lists.
                    if (ExcludeObjectFromReport(dep.Target))
                        continue;

                    WriteDependency(dep.Target, writer);
                }

                writer.WriteEndElement();
            }

            deps = obj.IncomingDependencies;
            if (deps.Count > 0)
            {
                writer.WriteStartElement(ELEMENT_USEDBY);

                if (SortDependencies)
                    deps.Sort();

                foreach (IDependency dep in deps)
                {
                    // For incoming dependencies the far end is the Source, not the Target.
                    if (ExcludeObjectFromReport(dep.Source))
                        continue;

                    WriteDependency(dep.Source, writer);
                }

                writer.WriteEndElement();
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Returns true when the object must be left out. The selection filter runs first, so the
        /// event is never raised for unselected objects when IncludeOnlySelected is set.
        /// </summary>
        private bool ExcludeObjectFromReport(IDatabaseObjectWrapper obj)
        {
            if (IncludeOnlySelected && !obj.IsSelected)
                return true;

            // The event is raised once per check, so a handler may be called several times for one
            // object: once as a database member and once for each dependency that names it.
            if (ReportingObject != null)
            {
                var args = new ReporterEventArgs(obj);
                ReportingObject(this, args);
                // Only the Cancel flag is read back; with several handlers attached, the value
                // left by the last one wins.
                return args.Cancel;
            }

            return false;
        }

        [DoNotCaptureVariables] 
        private void WriteDatabaseReport(IDatabase database, XmlWriter writer)
        {
            writer.WriteStartElement(ELEMENT_DATABASE);
            writer.WriteElementString(ELEMENT_NAME, database.Name);

            ConnectionProperties conn = database.ConnectionProperties;
            // Windows authentication and SQL Server authentication are reported as localised
            // resource strings, not as the raw flag.
            writer.WriteElementString(ELEMENT_AUTHENTICATIONMODE, s_Resources.GetString(conn.UseIntegratedSecurity ? MSG_WINDOWSAUTHENTICATION : MSG_SQLSERVERAUTHENTICATION));
            // No user name is written under integrated security; the NotApplicable text takes its
            // place.
            writer.WriteElementString(ELEMENT_USERNAME, conn.UseIntegratedSecurity ? s_Resources.GetString(MSG_NOTAPPLICABLE) : conn.Username);

            // TriState.ToString gives "True", "False" or "Unknown", so the database element can
            // hold a third value that the server element cannot.
            writer.WriteElementString(ELEMENT_ISCASESENSITIVE, database.IsCaseSensitive.ToString());

            foreach (IDatabaseObjectWrapper obj in database.DatabaseObjects)
            {
                if (ExcludeObjectFromReport(obj))
                    continue;
                
                WriteObjectReport(obj, writer);
            }

            writer.WriteEndElement();
        }

        private void WriteServerReport(IServer server, XmlWriter writer)
        {
            writer.WriteStartElement(ELEMENT_SQLSERVERINSTANCE);
            writer.WriteElementString(ELEMENT_NAME, server.Name);
            writer.WriteElementString(ELEMENT_VERSION, SqlServerVersionHelper.GetDisplayableString(server.Version));
            // This is a bool from the connection properties, giving only "True" or "False".
            writer.WriteElementString(ELEMENT_ISCASESENSITIVE, server.ConnectionProperties.IsCaseSensitiveInstance.ToString());

            foreach (IDatabase database in server.Databases)
            {
                WriteDatabaseReport(database, writer);
            }

            writer.WriteEndElement();
        }
    }
}
