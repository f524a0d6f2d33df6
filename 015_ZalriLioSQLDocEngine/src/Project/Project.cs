/*
 * Holds a documentation project: its settings and its database selection as Uri-keyed options in
 * ProjectOptions, and its list of databases as ProjectItem objects. The typed properties read and
 * write those options through option helpers. Inclusion is an option keyed by database name, and
 * SelectedProjectItems filters the items by it. Every set or cleared option raises
 * ProjectOptions.Changed, which marks the project Dirty. LoadFromDisk rebuilds the data source,
 * items and options from XML, SaveToDisk writes them back, and both end by clearing Dirty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Aspose.Words;
using ZalriLio.Legacy.ProgressTasks;
using ZalriLio.Shared.SQL.Server;
using ZalriLio.SQLCompare.Engine;
using ZalriLio.SQLDoc.Engine.API;
using ZalriLio.SQLDoc.Engine.ContentRender.SQLQuery;
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;
using ZalriLio.SQLDoc.Engine.Utils;
using Section = ZalriLio.SQLDoc.Engine.ContentRender.Tagging.Section;

namespace ZalriLio.SQLDoc.Engine.Project
{
    /// <summary>
    /// A documentation project. Its settings and its selection of databases, objects and sections
    /// are options by Uri; the items are the databases of its server. Saved as XML: root Project
    /// with an ApproxVals count of its Option elements (uri, value), a DataSource element (server,
    /// authentication, login) and one Database element per item.
    /// </summary>
    public class Project : IProject
    {
        /// <summary>
        /// Holds every setting and inclusion value; the constructor wires its Changed event to set
        /// Dirty.
        /// </summary>
        private readonly ProjectOptions m_Options;
        /// <summary>
        /// Not readonly because SetProjectItems and LoadFromDisk replace the whole list. Whether an
        /// item is selected is stored in the options, not here.
        /// </summary>
        private List<ProjectItem> m_Items = new List<ProjectItem>();
        private bool m_Dirty;
        /// <summary>
        /// Set on the first read of PathToGenerateDocumentation that appends a timestamp, then kept
        /// for the life of this object.
        /// </summary>
        private string m_Timestamp;

        /// <summary>
        /// Without an executor the project queries its server directly, caching each answer.
        /// </summary>
        public Project(bool forced, ISQLQueryExecutor sqlQueryExecutor)
        {
            Forced = forced;
            // The default executor wraps a direct executor in a cache, so repeated queries
            // (IsAzure, for instance) reuse earlier answers.
            SQLQueryExecutor = sqlQueryExecutor ?? new CachedSQLQueryExecutor(new SQLQueryExecutor());
            // The options get this project so that their defaults can be worked out from it.
            m_Options = new ProjectOptions(this, new UriHelper());
            // This also fires for options replayed by LoadFromDisk, which is why that method
            // resets Dirty at its end.
            m_Options.Changed += (sender, args) => Dirty = true;
        }

        public static Project LoadFromDisk(string path, bool forced)
        {
            // FilePathOfSave must be set before the instance LoadFromDisk runs, because that
            // method reads the file from it.
            var project = new Project(forced, null) { FilePathOfSave = path };
            project.LoadFromDisk();
            return project;
        }

        public event EventHandler DirtyChanged;

        public StatusEventHandler Status { get; set; }

        public IDataSource DefaultDataSource { get; set; }

        public bool Dirty
        {
            get { return m_Dirty; }
            set
            {
                // DirtyChanged fires only on a real change; assigning the current value again
                // raises nothing.
                if (m_Dirty != value)
                {
                    m_Dirty = value;
                    DirtyChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public UriHelper UriHelper
        {
            get { return m_Options.UriHelper; }
        }

        public ProjectOptions Options
        {
            get { return m_Options; }
        }

        public OutputStyle OutputStyle
        {
            // The setter stores the member name. Enum.Parse throws when the stored text is not a
            // member of OutputStyle.
            get { return (OutputStyle)Enum.Parse(typeof(OutputStyle), this.GetOptionValue(ProjectOption.OutputStyle)); }
            set { this.SetOption(ProjectOption.OutputStyle, value.ToString()); }
        }

        public string Name
        {
            get { return this.GetOptionValue(ProjectOption.Name); }
            set { this.SetOption(ProjectOption.Name, value); }
        }

        public string Author
        {
            get { return this.GetOptionValue(ProjectOption.Author); }
            set { this.SetOption(ProjectOption.Author, value); }
        }

        public string Copyright
        {
            get { return this.GetOptionValue(ProjectOption.CopyrightText); }
            set { this.SetOption(ProjectOption.CopyrightText, value); }
        }

        public string HeaderText
        {
            get { return this.GetOptionValue(ProjectOption.HeaderText); }
            set { this.SetOption(ProjectOption.HeaderText, value); }
        }

        public string FooterText
        {
            get { return this.GetOptionValue(ProjectOption.FooterText); }
            set { this.SetOption(ProjectOption.FooterText, value); }
        }

        public bool IncludeCoverPage
        {
            get { return this.GetBoolValue(ProjectOption.IncludeCover); }
            set { this.SetOption(ProjectOption.IncludeCover, value); }
        }

        public string OutputPath
        {
            get { return this.GetOptionValue(ProjectOption.OutputPath); }
            set { this.SetOption(ProjectOption.OutputPath, value); }
        }

        public string OutputName
        {
            get { return this.GetOptionValue(ProjectOption.OutputName); }
            set { this.SetOption(ProjectOption.OutputName, value); }
        }

        public bool OutputNameAppendTimestamp
        {
            get { return this.GetBoolValue(ProjectOption.OutputNameAppendTimestamp); }
            set { this.SetOption(ProjectOption.OutputNameAppendTimestamp, value); }
        }

        public string ProjectDescription
        {
            get { return this.GetOptionValue(ProjectOption.Description); }
            set { this.SetOption(ProjectOption.Description, value); }
        }

        public bool IncludeBreadcrumbs
        {
            get { return this.GetBoolValue(ProjectOption.HeaderIncludeBreadcrumbs); }
            set { this.SetOption(ProjectOption.HeaderIncludeBreadcrumbs, value); }
        }

        public PaperSize PaperSize
        {
            // Same scheme as OutputStyle: the setter stores the member name, and parsing throws on
            // text that is no member.
            get { return (PaperSize)Enum.Parse(typeof(PaperSize), this.GetOptionValue(ProjectOption.WordPaperSize)); }
            set { this.SetOption(ProjectOption.WordPaperSize, value.ToString()); }
        }

        /// <summary>
        /// The output folder, or for Word and PDF the output file, under OutputPath. The timestamp
        /// is taken on first use, so one project names one output.
        /// </summary>
        public string PathToGenerateDocumentation
        {
            get
            {
                string name = OutputName;
                // The stamp is the local time as yyyyMMdd_HHmmss. With OutputName "Docs" and
                // WordDocx, the result is "Docs_" + stamp + ".docx".
                if (OutputNameAppendTimestamp)
                {
                    m_Timestamp = m_Timestamp ?? DateTime.Now.ToString("yyyyMMdd_HHmmss");
                    name += "_" + m_Timestamp;
                }
                // Styles not listed get no extension, so the path names a folder.
                switch (OutputStyle)
                {
                    case OutputStyle.WordDoc:
                        name += ".doc";
                        break;
                    case OutputStyle.WordDocx:
                        name += ".docx";
                        break;
                    case OutputStyle.Pdf:
                        name += ".pdf";
                        break;
                }
                // Only the file name is sanitized. OutputPath is combined as given.
                return Path.Combine(OutputPath, FileNameSanitizer.Sanitize(name));
            }
        }

        public string FilePathOfSave { get; set; }

        public IList<ProjectItem> SelectedProjectItems
        {
            // Builds a new list on every read, keeping the items whose inclusion option resolves
            // to true.
            get { return m_Items.Where(item => !IsExcluded(item)).ToList(); }
        }

        public IEnumerable<ProjectItem> AllProjectItems
        {
            get { return m_Items; }
        }

        public bool IsValid
        {
            // SelectedProjectItems is recomputed here, so this check reads the inclusion options
            // each time.
            get { return DefaultDataSource != null && DefaultDataSource.IsValid && SelectedProjectItems.Count > 0; }
        }

        public bool UserForced { get; set; }

        public bool Forced { get; set; }

        /// <summary>
        /// True when the loaded file has no ApproxVals count, as files of older versions.
        /// </summary>
        public bool IsOldProjectFileVersion { get; private set; }

        public bool IsAzure
        {
            // Delegates to the executor, which may query the server or return a cached answer.
            get { return SQLQueryExecutor.IsAzure(this); }
        }

        public ISQLQueryExecutor SQLQueryExecutor { get; }

        public void CancelOperation()
        {
        }

        public void SetOption(Uri option, string value)
        {
            m_Options.SetOption(option, value);
        }

        public string GetStringValue(Uri option)
        {
            return m_Options.GetStringValue(option);
        }

        public void SetOption(ProjectOption option, string newValue)
        {
            // Turns the enum into its Uri and stores the value under that key.
            SetOption(UriHelper.UriForProjectOption(option), newValue);
        }

        [Attributes.DoNotCaptureVariables]
        public ProjectItem AddNewProjectItem(string serverName, string databaseName, string username, string password, bool integratedSec, bool savePassword)
        {
            // Builds a SQLServer from the credentials, then a data source for the named database
            // on it.
            return AddNewProjectItem(DataSourceUtils.GetDataSource(new SQLServer(integratedSec, serverName, username, password), databaseName, savePassword));
        }

        [Attributes.DoNotCaptureVariables]
        public ProjectItem AddNewProjectItem(SQLServer sqlServer, string databaseName, bool savePassword)
        {
            return AddNewProjectItem(DataSourceUtils.GetDataSource(sqlServer, databaseName, savePassword));
        }

        /// <summary>
        /// Adds the database, unless the project has it already, and selects it.
        /// </summary>
        public ProjectItem AddNewProjectItem(IDataSource dataSource)
        {
            // A match needs the same server name, ignoring case, and the exact database name.
            ProjectItem item = GetItem(dataSource);
            if (item == null)
            {
                item = new ProjectItem(dataSource);
                m_Items.Add(item);
            }
            // Runs for existing items too, so adding a database that was excluded includes it
            // again.
            SetExclude(item, false);
            return item;
        }

        /// <summary>
        /// The selection of the removed databases is cleared with them.
        /// </summary>
        public int RemoveAllProjectItems()
        {
            int count = m_Items.Count;
            foreach (ProjectItem item in m_Items)
            {
                // Setting null removes the option, so a later database with the same name falls
                // back to the inherited or default value.
                SetOption(UriHelper.UriForInclusion(item.DatabaseName), null);
            }
            m_Items.Clear();
            // The option changes already set Dirty when there were items; this line also covers an
            // empty list.
            Dirty = true;
            return count;
        }

        public ProjectItem GetItem(IDataSource datasource)
        {
            // Server names compare case-insensitively, database names ordinally with ==. For
            // example, "SRV" and "srv" with "Sales" match, but "Sales" and "sales" do not.
            return m_Items.FirstOrDefault(item => string.Equals(item.ServerName, datasource.ServerName, StringComparison.OrdinalIgnoreCase)
                                                  && item.DatabaseName == datasource.DatabaseName);
        }

        public bool IsExcluded(ProjectItem item)
        {
            // The key holds only the database name, so items with the same database name on
            // different servers share one selection.
            return !m_Options.GetInclusionValue(UriHelper.UriForInclusion(item.DatabaseName));
        }

        public bool IsExcluded(string serverName, string databaseName, Section section = null)
        {
            return !m_Options.GetInclusionValue(UriHelper.UriForInclusion(databaseName, section));
        }

        /// <summary>
        /// A type with no place in the database tree is judged by the database's option.
        /// </summary>
        public bool IsExcluded(string serverName, string databaseName, DatabaseObject databaseObject, SQLDocObjectType subType = SQLDocObjectType.None, Section section = null)
        {
            // A subType takes precedence over databaseObject. If neither is given, the Uri is null
            // and the database or section option decides.
            Uri uri = subType != SQLDocObjectType.None ? UriHelper.UriForInclusion(databaseName, subType, section)
                : databaseObject != null ? UriHelper.UriForInclusion(databaseName, databaseObject, section)
                : null;
            return !m_Options.GetInclusionValue(uri ?? UriHelper.UriForInclusion(databaseName, section));
        }

        public void SetExclude(ProjectItem item, bool isExcluded)
        {
            // The option stores inclusion, the negation of the argument.
            this.SetOption(UriHelper.UriForInclusion(item.DatabaseName), !isExcluded);
        }

        public void SetExclude(IDataSource datasource, DatabaseObject databaseObject, bool isExcluded)
        {
            this.SetOption(UriHelper.UriForInclusion(datasource.DatabaseName, databaseObject), !isExcluded);
        }

        /// <summary>
        /// True when an option below the database itself (a folder, type or object) excludes.
        /// </summary>
        public bool HasDatabaseObjectExclusions(ProjectItem projectItem)
        {
            // Parses every set key as an inclusion option; keys that are not inclusion options
            // parse to null and are skipped. A match needs database level, this database, no
            // section, a position in the tree and a false value.
            return m_Options.Values.Select(pair => new { Option = InclusionOption.FromUri(UriHelper, new Uri(pair.Key)), pair.Value })
                .Any(o => o.Option != null && o.Option.Level == OptionLevel.Database && o.Option.DatabaseName == projectItem.DatabaseName
                          && o.Option.Section == null && o.Option.PositionInTree != null && !bool.Parse(o.Value));
        }

        public ProjectItem GetProjectItemFromDatabaseObject(DatabaseObject dbObject)
        {
            // A linear search that returns the first item whose objects contain dbObject, or null.
            return m_Items.FirstOrDefault(item => item.DatabaseObjects.Contains(dbObject));
        }

        public void ExcludeTopLevel(Section section)
        {
            // Writes false to the inclusion option built from the section alone.
            this.SetOption(UriHelper.UriForInclusion(section), false);
        }

        /// <summary>
        /// Replaces the items; the selection, kept in the options, applies to the new ones.
        /// </summary>
        public void SetProjectItems(List<ProjectItem> databaseList)
        {
            // Copies the list, so later changes to the caller's list do not reach the project; the
            // items themselves are shared.
            m_Items = new List<ProjectItem>(databaseList);
            Dirty = true;
        }

        /// <summary>
        /// Reads FilePathOfSave. A file with no DataSource element (as written for a run that
        /// names the server on the command line) gets an empty live data source to fill in.
        /// </summary>
        public void LoadFromDisk()
        {
            // XDocument.Load throws on a missing file or malformed XML before any project state
            // changes.
            XElement root = XDocument.Load(FilePathOfSave).Root;
            if (root == null || root.Name != "Project")
            {
                throw new SQLDocException("The file " + FilePathOfSave + " is not a SQL Doc project");
            }
            // Only the attribute's presence is checked; its count is not compared with the options
            // read.
            IsOldProjectFileVersion = root.Attribute("ApproxVals") == null;

            XElement dataSource = root.Element("DataSource");
            var source = new LiveDatabaseSource();
            if (dataSource != null)
            {
                source.ServerName = (string)dataSource.Attribute("server");
                // Any authentication value other than "SqlServer", including a missing attribute,
                // means integrated security.
                source.IntegratedSecurity = (string)dataSource.Attribute("authentication") != "SqlServer";
                source.UserName = (string)dataSource.Attribute("username");
                source.Password = (string)dataSource.Attribute("password");
                // A file that carries a password attribute keeps the password when saved again.
                source.SavePassword = source.Password != null;
            }
            DefaultDataSource = source;

            m_Items = new List<ProjectItem>();
            foreach (XElement database in root.Elements("Database"))
            {
                // Each item gets its own clone of the default source with only the database name
                // replaced, so every item has the same server and credentials.
                IDataSource itemSource = source.Clone();
                itemSource.DatabaseName = (string)database.Attribute("name");
                m_Items.Add(new ProjectItem(itemSource));
            }
            foreach (XElement option in root.Elements("Option"))
            {
                // Options are merged into the existing set without clearing it first. Each call
                // raises Changed, and inclusion keys are normalised by ProjectOptions.
                m_Options.SetOption(new Uri((string)option.Attribute("uri")), (string)option.Attribute("value"));
            }
            // Undoes the Dirty flag raised by the option replay above, since the project now
            // matches the file.
            Dirty = false;
        }

        /// <summary>
        /// Writes FilePathOfSave. The password is written only when the data source saves it.
        /// </summary>
        public void SaveToDisk()
        {
            // Writing ApproxVals is what makes a reload report IsOldProjectFileVersion as false.
            var root = new XElement("Project", new XAttribute("ApproxVals", m_Options.Values.Count()));
            // Only a LiveDatabaseSource is written. Any other source writes no DataSource element
            // and reloads as an empty live source.
            var source = DefaultDataSource as LiveDatabaseSource;
            if (source != null)
            {
                // The null attributes are dropped by LINQ to XML, so Windows authentication writes
                // neither login nor password, and an unsaved password is not written.
                root.Add(new XElement("DataSource",
                    new XAttribute("server", source.ServerName ?? ""),
                    new XAttribute("authentication", source.IntegratedSecurity ? "Windows" : "SqlServer"),
                    source.IntegratedSecurity ? null : new XAttribute("username", source.UserName ?? ""),
                    source.IntegratedSecurity || !source.SavePassword ? null : new XAttribute("password", source.Password ?? "")));
            }
            foreach (ProjectItem item in m_Items)
            {
                // Only the name is stored; on load each database takes its server from the
                // DataSource element.
                root.Add(new XElement("Database", new XAttribute("name", item.DatabaseName)));
            }
            foreach (KeyValuePair<string, string> option in m_Options.Values)
            {
                root.Add(new XElement("Option", new XAttribute("uri", option.Key), new XAttribute("value", option.Value)));
            }
            // Overwrites the file at FilePathOfSave with a UTF-8 declaration.
            new XDocument(new XDeclaration("1.0", "utf-8", null), root).Save(FilePathOfSave);
            // Reached only when Save succeeds; if writing throws, Dirty stays as it was.
            Dirty = false;
        }
    }
}
