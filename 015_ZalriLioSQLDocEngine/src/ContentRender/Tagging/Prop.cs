/*
 * Defines a fixed set of named property labels, each a Label tagged with Tags.Prop that carries a
 * display title, an internal lookup name and an optional Style. Instances come only from the
 * private P factories, which build each Prop and record it in a static name-keyed dictionary. This
 * happens as the static fields are initialized, in declaration order. Callers either use the
 * static fields directly or resolve a name at run time through GetProp, which returns null for a
 * name that was never registered. DefaultValue forwards to the Style, so the Style chosen at
 * declaration decides a Prop's default.
 */
using System.Collections.Generic;
using ZalriLio.SQLDoc.Engine.ContentRender.Model;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Tagging
{
	/// <summary>
	/// Every instance is built by a private constructor that only P reaches, so the set of Props is
	/// fixed once the static fields are initialized; the base Label receives Tags.Prop as its tag,
	/// along with the internal name.
	/// </summary>
	internal class Prop : Label
	{
		/// <summary>
		/// Text passed as the first argument to P, kept exactly as written, including spaces, case
		/// and punctuation such as "(Bytes)" or "(~)"; only the internal name is derived from it.
		/// </summary>
		public string Title { get; }
		/// <summary>
		/// Reads base.Name explicitly because the static field Name declared below is itself a Prop
		/// and hides the inherited member; a plain Name here would resolve to that static field.
		/// This value is the key used in s_PropsByName.
		/// </summary>
		public string InternalName => base.Name;
		/// <summary>
		/// Null for every Prop declared without a Style, such as Attribute or Key.
		/// </summary>
		public Style Style { get; }

		/// <summary>
		/// Delegates to the Style, so Props sharing a Style share its default; with no Style there
		/// is no default, and null is returned rather than throwing.
		/// </summary>
		public Content DefaultValue
		{
			get
			{
				if (this.Style != null) 
				{
					return this.Style.DefaultValue;
				}
				return null;
			}
		}
		
		/// <summary>
		/// Private so that every instance goes through P and gets registered; a Prop created any
		/// other way could not be found by GetProp. When reached through the factories, name has
		/// already been resolved by P.
		/// </summary>
		private Prop(string title, Style style, string name) : base(Tags.Prop, name)
		{
			this.Title = title;
			this.Style = style;
		}
		
		/// <summary>
		/// Resolves a Prop from its internal name, e.g. GetProp("allownulls") returns AllowNulls.
		/// The dictionary uses its default string comparer, so the lookup is case-sensitive and
		/// "AllowNulls" is not found. Because the call reads s_PropsByName, the type's static
		/// initializers have already run, and every field below is registered before the lookup.
		/// </summary>
		public static Prop GetProp(string name)
		{
			// Returns null instead of throwing on an unknown name; a null name still makes the
			// dictionary throw ArgumentNullException. Where two Props registered the same name,
			// the one declared later is returned.
			return s_PropsByName.ContainsKey(name) ? s_PropsByName[name] : null;
		}
		
				/// <summary>
				/// Must stay declared above the first Prop field. Static field initializers run in
				/// textual order, so if the dictionary were declared after them, P would find it
				/// null and the type initializer would fail with a TypeInitializationException.
				/// </summary>
				private static readonly Dictionary<string, Prop> s_PropsByName = new Dictionary<string, Prop>();
		
		/// <summary>
		/// Shortcut for Props with no Style; name, when given, overrides the name derived from the
		/// title.
		/// </summary>
		private static Prop P(string title, string name = null)
		{
			// The explicit null selects the three-argument overload, which leaves Style null and
			// therefore makes DefaultValue null.
			return P(title, null, name);
		}
		
		/// <summary>
		/// Builds and registers one Prop; it is called from the static field initializers below, in
		/// their declaration order.
		/// </summary>
		private static Prop P(string title, Style style, string name = null)
		{
			// An explicit name wins; otherwise the name comes from the title, e.g. "Allow Nulls"
			// becomes "allownulls".
			var prop = new Prop(title, style, name ?? DefaultName(title));
			// Uses indexer assignment, not Add, so a repeated name overwrites the earlier entry
			// instead of throwing. For example, PropertyValue and Value both map to "value", and
			// GetProp returns Value. The overwritten Prop stays reachable only through its static
			// field.
			s_PropsByName[prop.InternalName] = prop;
			return prop;
		}
		
		/// <summary>
		/// Strips only the space character and lowercases with the invariant culture, so the result
		/// does not depend on the machine's locale. Other punctuation is kept: "Max Length (Bytes)"
		/// gives "maxlength(bytes)".
		/// </summary>
		private static string DefaultName(string title)
		{
			// Tabs and other whitespace would not be removed; the titles below contain only plain
			// spaces.
			return title.Replace(" ", "").ToLowerInvariant();
		}
		
		/// <summary>
		/// These use their titles as names: "attribute" and "property", while PropertyValue below
		/// derives "value" from its title "Value".
		/// </summary>
		public static readonly Prop Attribute = P("Attribute");
		public static readonly Prop Property = P("Property");
		/// <summary>
		/// Its name "value" is overwritten later by Value, so GetProp("value") never returns this
		/// instance.
		/// </summary>
		public static readonly Prop PropertyValue = P("Value");
		
		/// <summary>
		/// From here on many Props pair a title with a Style; within this class the Style is read
		/// only by DefaultValue, besides being exposed through the Style property.
		/// </summary>
		public static readonly Prop IsMemoryOptimized = P("Is Memory Optimized", Style.Tick);
		/// <summary>
		/// This static field is what hides the inherited Name member, which is why InternalName
		/// reads base.Name; its own internal name is "name".
		/// </summary>
		public static readonly Prop Name = P("Name", Style.NameStyle);
		public static readonly Prop NoCheck = P("No Check", Style.Tick);
		public static readonly Prop Replication = P("Replication", Style.Cross);
		public static readonly Prop NotForReplication = P("Not For Replication", Style.Tick);
		
		public static readonly Prop Update = P("Update");
		public static readonly Prop Delete = P("Delete");
		/// <summary>
		/// Registered as "description", then overwritten by TrustedAssemblyDescription, which
		/// derives the same name from its title.
		/// </summary>
		public static readonly Prop Description = P("Description", Style.Description);
		public static readonly Prop Key = P("Key");
		public static readonly Prop Datatype = P("Data Type");
		public static readonly Prop Persisted = P("Persisted", Style.Tick);
		/// <summary>
		/// Registered as "collation"; ServerCollation avoids a clash by passing "servercollation"
		/// explicitly.
		/// </summary>
		public static readonly Prop Collation = P("Collation");
		/// <summary>
		/// The derived name keeps the parentheses: "maxlength(bytes)".
		/// </summary>
		public static readonly Prop MaxLength = P("Max Length (Bytes)", Style.Numeric);
		public static readonly Prop AllowNulls = P("Allow Nulls", Style.TickCross);
		public static readonly Prop Identity = P("Identity");
		public static readonly Prop IdentityReplication = P("Identity Replication", Style.Cross);
		/// <summary>
		/// Registers "default", which IsDefault later overwrites with the same derived name.
		/// </summary>
		public static readonly Prop Default = P("Default");
		public static readonly Prop IsComputed = P("Computed", Style.Tick);
		public static readonly Prop ComputedText = P("Column definition");
		public static readonly Prop Rule = P("Rule");
		public static readonly Prop DefaultDefault = P("Bound Default");
		public static readonly Prop Sparse = P("Sparse", Style.Tick);
		/// <summary>
		/// Its title "Language" gives the name "language", which the server-level Language Prop
		/// overwrites later; the two can then be told apart only through their static fields.
		/// </summary>
		public static readonly Prop FullTextLanguage = P("Language", Style.NonZero);
		
		/// <summary>
		/// Registers "type"; UserType derives the same name from the same title and replaces it in
		/// the dictionary.
		/// </summary>
		public static readonly Prop Type = P("Type");
		public static readonly Prop Unique = P("Unique", Style.Tick);
		public static readonly Prop Filtered = P("Filtered", Style.Tick);
		public static readonly Prop Compression = P("Compression", Style.DefaultIsNone);
		public static readonly Prop PageLocks = P("Page Locks", Style.Cross);
		public static readonly Prop RowLocks = P("Row Locks", Style.Cross);
		public static readonly Prop NoRecompute = P("No Recompute", Style.Tick);
		/// <summary>
		/// Registers "fillfactor", which DefaultIndexFillFactor later overwrites by passing that
		/// name explicitly.
		/// </summary>
		public static readonly Prop FillFactor = P("Fill Factor", Style.NonZero);
		public static readonly Prop FileGroup = P("File Group", Style.FileGroup);
		public static readonly Prop Partitioned = P("Partitioned");
		
		public static readonly Prop XMLType = P("XML Type");
		public static readonly Prop Columns = P("Columns");
		public static readonly Prop KeyColumns = P("Key Columns");
		public static readonly Prop IncludedColumns = P("Included Columns");
		
		public static readonly Prop TessalationScheme = P("Tessalation Scheme");
		public static readonly Prop BoundingBox = P("Bounding Box");
		public static readonly Prop Grids = P("Grids");
		public static readonly Prop CellsPerObject = P("Cells Per Object");
		public static readonly Prop On = P("On");
		public static readonly Prop Checked = P("Checked", Style.Cross);
		public static readonly Prop OnColumn = P("On Column");
		public static readonly Prop Constraint = P("Constraint");
		public static readonly Prop Level2Type = P("Level 2 Type");
		public static readonly Prop Level2Name = P("Level 2 Name");
		/// <summary>
		/// The last registration of "value", so this is the instance GetProp("value") returns.
		/// </summary>
		public static readonly Prop Value = P("Value");
		public static readonly Prop Direction = P("Direction", Style.InOut);
		
		public static readonly Prop Action = P("Action");
		public static readonly Prop OwningPrincipal = P("Owning Principal");
		
		/// <summary>
		/// These titles contain no spaces, so their names are only lowercased: "sqlscript" and
		/// "sqlscriptencrypted".
		/// </summary>
		public static readonly Prop SQLScript = P("sqlScript", Style.SQLScript);
		public static readonly Prop SQLScriptEncrypted = P("sqlScriptEncrypted", Style.SQLScriptEncrypted);
		public static readonly Prop File = P("File");
		public static readonly Prop OriginalFileName = P("Original File name");
		
		public static readonly Prop Schema = P("Schema");
		/// <summary>
		/// The derived name keeps the punctuation: "rowcount(~)".
		/// </summary>
		public static readonly Prop RowCount = P("Row Count (~)", Style.Numeric);
		public static readonly Prop ColumnCount = P("Column Count", Style.Numeric);
		/// <summary>
		/// The field is named PK, but the title "Main Key" gives the name "mainkey", so
		/// GetProp("pk") returns null.
		/// </summary>
		public static readonly Prop PK = P("Main Key", Style.Center);
		public static readonly Prop Indexes = P("Indexes", Style.NonZero);
		public static readonly Prop FK = P("FK", Style.NonZero);
		public static readonly Prop FullTextIndexed = P("Full Text Indexed", Style.Tick);
		public static readonly Prop Triggers = P("Triggers", Style.NonZero);
		public static readonly Prop CheckConstraints = P("Check Constraints", Style.NonZero);
		public static readonly Prop HasIdentity = P("Identity Column", Style.Tick);
		public static readonly Prop Rules = P("Rules", Style.NonZero);
		public static readonly Prop MaxRowSize = P("Max Row Size", Style.NonZero);
		
		public static readonly Prop TemporalSystemVersionTable = P("System Versioned", Style.Tick);
		public static readonly Prop TemporalHistoryTable = P("History Table");
		public static readonly Prop TemporalRemoteDataArchive = P("Remote Data Archive");
		/// <summary>
		/// Derives "historytablerowcount(~)", keeping the parentheses and tilde.
		/// </summary>
		public static readonly Prop TemporalHistoryRowCount = P("History Table Row Count (~)", Style.Numeric);
		public static readonly Prop TemporalHistoryCreated = P("History Table Created");
		public static readonly Prop TemporalHistoryUpdated = P("History Table Last Modified");
		
		public static readonly Prop Created = P("Created");
		public static readonly Prop Updated = P("Last Modified");
		
		/// <summary>
		/// Shares its title with Type, so it overwrites "type" and is what GetProp("type") returns.
		/// </summary>
		public static readonly Prop UserType = P("Type");
		public static readonly Prop ANSINulls = P("ANSI Nulls On", Style.TickCross);
		public static readonly Prop QuotedIdentifiers = P("Quoted Identifier On", Style.TickCross);
		public static readonly Prop AnonymousAuthentication = P("Anonymous Authentication", Style.Tick);
		public static readonly Prop Encrypted = P("Encrypted", Style.Tick);
		public static readonly Prop Disabled = P("Disabled", Style.Tick);
		
		public static readonly Prop Authorization = P("Authorization");
		public static readonly Prop UserName = P("User Name");
		public static readonly Prop LoginName = P("Login Name");
		public static readonly Prop Owner = P("Owner");
		public static readonly Prop AsymmetricKey = P("Asymmetric Key");
		public static readonly Prop Certificate = P("Certificate");
		public static readonly Prop BaseTypeName = P("Base Type Name");
		public static readonly Prop DefaultSchema = P("Default Schema");
		
		public static readonly Prop ActivationEnabled = P("Activation Enabled", Style.TickCross);
		public static readonly Prop ActivationProcedure = P("Activation Procedure");
		public static readonly Prop EnqueueEnabled = P("Enqueue Enabled", Style.TickCross);
		public static readonly Prop ExecuteAs = P("Execute As");
		public static readonly Prop ExecuteAsOwner = P("Execute As Owner", Style.TickCross);
		public static readonly Prop Visibility = P("Visibility");
		public static readonly Prop Permission = P("Permission");
		
		public static readonly Prop KeyAlgorithm = P("Key Algorithm");
		public static readonly Prop KeyLength = P("Key Length");
		public static readonly Prop PrivateKeyEncryptionType = P("Private Key Encryption Type");
		public static readonly Prop KeyGUID = P("Key GUID");
		
		public static readonly Prop CreateDate = P("Create Date");
		public static readonly Prop CreatedBy = P("Created By");
		public static readonly Prop ModifyDate = P("Modify Date");
		public static readonly Prop ActiveForDialog = P("Active For Dialog", Style.Cross);
		public static readonly Prop ExpiryDate = P("Expiry Date");
		public static readonly Prop StartDate = P("Start Date");
		public static readonly Prop IssuerName = P("Issuer Name");
		public static readonly Prop KeyEncryptionType = P("Key Encryption Type");
		public static readonly Prop SerialNumber = P("Serial Number");
		public static readonly Prop Subject = P("Subject");
		/// <summary>
		/// The mixed-case title "ThumbPrint" still yields "thumbprint", because names are
		/// lowercased.
		/// </summary>
		public static readonly Prop Thumbprint = P("ThumbPrint");
		
		public static readonly Prop NullOnNullInput = P("Null on Null Input", Style.Tick);
		public static readonly Prop SchemaBound = P("Schema Bound", Style.Tick);
		
		public static readonly Prop BrokerInstance = P("Broker Instance");
		public static readonly Prop Address = P("Address");
		public static readonly Prop MirrorAddress = P("Mirror Address");
		public static readonly Prop RemoteServiceName = P("Remote Service Name");
		public static readonly Prop RemoteService = P("Remote Service");
		public static readonly Prop Lifetime = P("Lifetime");
		public static readonly Prop FanIn = P("Fan In", Style.TickCross);
		public static readonly Prop Service = P("Service");
		
		public static readonly Prop BoundRule = P("Bound Rule");
		public static readonly Prop Length = P("Length", Style.Numeric);
		/// <summary>
		/// Overwrites the "default" entry registered by Default, so GetProp("default") yields this
		/// TickCross-styled Prop.
		/// </summary>
		public static readonly Prop IsDefault = P("Default", Style.TickCross);
		
		public static readonly Prop AccentSensitive = P("Accent Sensitive", Style.TickCross);
		public static readonly Prop FilestreamFileGroup = P("Filestream File Group");
		
		public static readonly Prop Path = P("Path");
		
		public static readonly Prop Validation = P("Validation");
		public static readonly Prop XMLSchemaCollection = P("XML Schema Collection");
		public static readonly Prop Range = P("Range");
		public static readonly Prop Function = P("Function");
		public static readonly Prop MaxReaders = P("Max Readers");
		public static readonly Prop ReceiveEnabled = P("Receive Enabled", Style.TickCross);
		public static readonly Prop RetentionEnabled = P("Retention Enabled", Style.TickCross);
		public static readonly Prop Queue = P("Queue");
		
		public static readonly Prop References = P("References");
		public static readonly Prop Assembly = P("Assembly");
		
		public static readonly Prop SourceCode = P("Source Code");
		
		public static readonly Prop IsPartitioned = P("Is Partitioned", Style.Tick);
		public static readonly Prop PartitionScheme = P("Partition Scheme");
		public static readonly Prop PartitionedColumn = P("Partitioned Column");
		public static readonly Prop FileGroups = P("File Groups");
		public static readonly Prop Heap = P("Heap", Style.Tick);
		public static readonly Prop FilestreamPartitonScheme = P("Filestream Partition Scheme");
		public static readonly Prop FilestreamFileGroups = P("Filestream File Groups");
		public static readonly Prop FullTextCatalog = P("Full Text Catalog");
		public static readonly Prop FullTextKeyIndex = P("Full Text Key Index");
		public static readonly Prop FullTextStoplist = P("Full Text Stoplist");
		public static readonly Prop MessageType = P("Message Type");
		public static readonly Prop SentByInitiator = P("Sent By Initiator", Style.Tick);
		public static readonly Prop SentByTarget = P("Sent By Target", Style.Tick);
		
		public static readonly Prop Execution = P("Execution");
		public static readonly Prop Modifications = P("Modifications");
		/// <summary>
		/// The title already has no space, so the name is simply "triggerorder".
		/// </summary>
		public static readonly Prop TriggerOrder = P("TriggerOrder");
		
		public static readonly Prop AllowPageLocks = P("Allow Page Locks", Style.TickCross);
		public static readonly Prop AllowRowLocks = P("Allow Row Locks", Style.TickCross);
		public static readonly Prop Clustered = P("Clustered", Style.TickCross);
		public static readonly Prop FullTextKey = P("Full Text Key", Style.TickCross);
		public static readonly Prop FullyQualifiedName = P("Fully Qualified Name");
		public static readonly Prop IgnoreDuplicateKeys = P("Ignore Duplicate Keys", Style.TickCross);
		public static readonly Prop Padding = P("Padding", Style.TickCross);
		public static readonly Prop PrimaryKey = P("Primary Key", Style.TickCross);
		public static readonly Prop Statistics = P("Statistics", Style.TickCross);
		public static readonly Prop UniqueConstraint = P("Unique Constraint", Style.TickCross);
		public static readonly Prop XML = P("XML", Style.TickCross);
		
		// General Server / Database
		public static readonly Prop SQLServerVersion = P("SQL Server Version");
		public static readonly Prop CompatibilityLevel = P("Compatibility Level");
		public static readonly Prop DatabaseEncryptionEnabled = P("Database Encryption Enabled", Style.TickCross);
		public static readonly Prop DatabaseEncryptionAlgorithm = P("Database Encryption Algorithm");
		// Document Stuff
		public static readonly Prop DocumentAuthor = P("Author");
		// Database files
		public static readonly Prop Size = P("Size", Style.Numeric);
		/// <summary>
		/// Derives "filename", which stays distinct from File ("file") and OriginalFileName
		/// ("originalfilename").
		/// </summary>
		public static readonly Prop FileName = P("File Name");
		public static readonly Prop MaxSize = P("Maxsize", Style.Numeric);
		public static readonly Prop FileGrowth = P("Autogrowth", Style.Numeric);
		// Include
		public static readonly Prop Include = P("Include", "<include>");
		// Source database details
		public static readonly Prop SourceDatabaseName = P("Source database name");
		/// <summary>
		/// Derives "databaseowner", distinct from Owner's "owner".
		/// </summary>
		public static readonly Prop DatabaseOwner = P("Database owner");
		public static readonly Prop InStandby = P("In standby", Style.TickCross);
		public static readonly Prop CleanlyShutdown = P("Cleanly shutdown", Style.TickCross);
		public static readonly Prop SupplementalLoggingEnabled = P("Supplemental logging enabled", Style.TickCross);
		public static readonly Prop IsolationState = P("Isolation state");
		public static readonly Prop ReadCommittedSnapshotOn = P("Read committed snapshot on", Style.TickCross);
		public static readonly Prop RecoveryModel = P("Recovery model");
		public static readonly Prop PageVerifyOption = P("Page verify option");
		public static readonly Prop LastBackupTime = P("Last backup time");
		public static readonly Prop LastLogBackupTime = P("Last log backup time");
		public static readonly Prop CreationDate = P("Creation date");

		public static readonly Prop DatabaseStatus = P("Database status");
		public static readonly Prop DatabaseCollation = P("Database collation");
		/// <summary>
		/// The explicit name replaces the derived one, giving "databaseusers" instead of "users".
		/// </summary>
		public static readonly Prop DatabaseUsers = P("Users", "databaseusers");
		public static readonly Prop DatabaseSize = P("Database size");
		/// <summary>
		/// Registered as "databaseunallocated" rather than the derived "unallocatedspace".
		/// </summary>
		public static readonly Prop UnallocatedSpace = P("Unallocated space", "databaseunallocated");
		public static readonly Prop AutoClose = P("Auto close", Style.TickCross);
		public static readonly Prop AutoCreateStatistics = P("Auto create statistics", Style.TickCross);
		public static readonly Prop AutoShrink = P("Auto shrink", Style.TickCross);
		public static readonly Prop AutoUpdateStatistics = P("Auto update statistics", Style.TickCross);
		public static readonly Prop AutoUpdateStatisticsAsync = P("Auto update statistics asynchronously", Style.TickCross);
		public static readonly Prop AnsiNullDefault = P("ANSI NULL default", Style.TickCross);
		public static readonly Prop AnsiNullEnabled = P("ANSI NULL enabled", Style.TickCross);
		public static readonly Prop AnsiPaddingEnabled = P("ANSI padding enabled", Style.TickCross);
		public static readonly Prop AnsiWarningsEnabled = P("ANSI warnings enabled", Style.TickCross);
		public static readonly Prop ArithmeticAbortEnabled = P("Arithmetic abort enabled", Style.TickCross);
		public static readonly Prop NumericRoundabortEnabled = P("Numeric roundabort enabled", Style.TickCross);
		/// <summary>
		/// The explicit name shortens the derived "concatenatingnullyieldsnull" to "nullconcat",
		/// using the overload that takes both a Style and a name.
		/// </summary>
		public static readonly Prop ConcatenatingNullYieldsNull = P("Concatenating NULL yields NULL", Style.TickCross, "nullconcat");
		public static readonly Prop RestrictAccess = P("Restrict access");
		/// <summary>
		/// The explicit "isreadonly" drops the hyphen that DefaultName would keep ("isread-only").
		/// </summary>
		public static readonly Prop IsReadonly = P("Is read-only", Style.TickCross, "isreadonly");
		public static readonly Prop LocalCursorsByDefault = P("Local cursors by default", Style.TickCross);
		public static readonly Prop CloseCursorsOnCommit = P("Close cursors on commit", Style.TickCross);
		public static readonly Prop NestedTriggersEnabled = P("Nested triggers enabled", Style.TickCross);
		public static readonly Prop FulltextEnabled = P("Fulltext enabled", Style.TickCross);
		public static readonly Prop Trustworthy = P("Trustworthy", Style.TickCross);
		public static readonly Prop DatabaseChaining = P("Database chaining", Style.TickCross);
		public static readonly Prop ForcedParameterization = P("Forced parameterization", Style.TickCross);
		public static readonly Prop SnapshotIsolationState = P("Snapshot isolation state");
		public static readonly Prop RecursiveTriggersEnabled = P("Recursive triggers enabled", Style.TickCross);
		/// <summary>
		/// Registered as "masterkeyencrypted", not the much longer name the title would derive.
		/// </summary>
		public static readonly Prop MasterKeyEncryptedByServer = P("Master key encrypted by server", Style.TickCross, "masterkeyencrypted");
		public static readonly Prop Published = P("Published", Style.TickCross);
		public static readonly Prop Subscribed = P("Subscribed", Style.TickCross);
		public static readonly Prop MergePublished = P("Merge published", Style.TickCross);
		/// <summary>
		/// The name "distributor" does not come from the title, so lookups must use that explicit
		/// name.
		/// </summary>
		public static readonly Prop Distributor = P("Is distribution database", Style.TickCross, "distributor");
		public static readonly Prop SyncWithBackup = P("Sync with backup", Style.TickCross);
		public static readonly Prop ServiceBrokerGUID = P("Service broker GUID");
		/// <summary>
		/// Registered as "brokerenabled", not "servicebrokerenabled".
		/// </summary>
		public static readonly Prop ServiceBrokerEnabled = P("Service broker enabled", Style.TickCross, "brokerenabled");
		public static readonly Prop LogReuseWait = P("Log reuse wait");
		public static readonly Prop DateCorrelation = P("Date correlation", Style.TickCross);
		public static readonly Prop CdcEnabled = P("CDC enabled", Style.TickCross);
		public static readonly Prop HonorBrokerPriority = P("Honor broker priority");
		public static readonly Prop ReplicaID = P("Replica id");
		public static readonly Prop GroupDatabaseID = P("Group database id");
		public static readonly Prop DefaultLanguageLcid = P("Default language LCID");
		public static readonly Prop DefaultFulltextLanguageLcid = P("Default fulltext language LCID");
		/// <summary>
		/// Registers "defaultfulltextlanguage", which DefaultFullTextLanguage in the server section
		/// overwrites, so GetProp returns that later Prop.
		/// </summary>
		public static readonly Prop DefaultFulltextLanguage = P("Default fulltext language");
		public static readonly Prop TransformNoiseWords = P("Transform noise words", Style.TickCross);
		public static readonly Prop Containment = P("Containment", Style.TickCross);
		public static readonly Prop TargetRecoveryTime = P("Target recovery time");
		// Server Properties
		public static readonly Prop Product = P("Product");
		/// <summary>
		/// The explicit "versionstring" keeps this Prop from taking the derived name "version".
		/// </summary>
		public static readonly Prop VersionString = P("Version", "versionstring");
		/// <summary>
		/// Overwrites the "language" entry first registered by FullTextLanguage.
		/// </summary>
		public static readonly Prop Language = P("Language");
		public static readonly Prop Platform = P("Platform");
		public static readonly Prop Edition = P("Edition");
		public static readonly Prop Processors = P("Processors");
		public static readonly Prop OSVersion = P("OS Version");
		public static readonly Prop PhysicalMemory = P("Physical Memory");
		public static readonly Prop IsClustered = P("Is Clustered");
		public static readonly Prop RootDirectory = P("Root Directory");
		/// <summary>
		/// The explicit name keeps this apart from the column-level Collation Prop and its
		/// "collation" entry.
		/// </summary>
		public static readonly Prop ServerCollation = P("Collation", "servercollation");
		// Server Advanced
		public static readonly Prop DefaultIndexFillFactor = P("Default index fill factor", "fillfactor");
		public static readonly Prop BackupMediaRetention = P("Default backup media retention", "backupmediaretention");
		public static readonly Prop CompressBackup = P("Compress Backup", Style.TickCross, "compressbackup");
		/// <summary>
		/// The explicit name also drops the "(minutes)" suffix that DefaultName would keep.
		/// </summary>
		public static readonly Prop RecoveryInterval = P("Recovery Interval (minutes)", "recoveryinterval");
		public static readonly Prop ServerDataPath = P("Default data file path", "datapath");
		public static readonly Prop ServerBackupPath = P("Default backup file path", "backuppath");
		public static readonly Prop ServerLogPath = P("Default log file path", "logpath");
		// Server Misc
		public static readonly Prop EnableContainedDatabase = P("Enable contained database", Style.TickCross);
		public static readonly Prop FilestreamAccessLevel = P("Filestream access level", Style.TickCross);
		// Server Misc Adv
		public static readonly Prop AllowTriggersToFireOthers = P("Allow triggers to fire others", Style.TickCross);
		public static readonly Prop BlockedProcessThreshold = P("Blocked process threshold");
		public static readonly Prop CursorThreshold = P("Cursor threshold");
		/// <summary>
		/// Its title differs from DefaultFulltextLanguage only in case, so after lowercasing it
		/// derives the same name and replaces that entry.
		/// </summary>
		public static readonly Prop DefaultFullTextLanguage = P("Default fulltext language");
		public static readonly Prop DefaultLanguage = P("Default language");
		public static readonly Prop MaxTextReplicationSize = P("Max text replication size");
		public static readonly Prop OptimizeForAdHoc = P("Optimize for ad hoc workloads", Style.TickCross);
		public static readonly Prop ScanForStartupProcs = P("Scan for startup procs", Style.TickCross);
		/// <summary>
		/// The derived name would be "two-digityearcutoff", keeping the hyphen; the explicit name
		/// removes it.
		/// </summary>
		public static readonly Prop TwoDigitYearCutoff = P("Two-digit year cutoff", "twodigityearcutoff");
		// Server Misc2 Adv
		public static readonly Prop NetworkPacketSize = P("Network packet size");
		public static readonly Prop RemoteLoginTimeout = P("Remote login timeout");
		// Server Sql Adv
		public static readonly Prop MaxDegreeOfParallelism = P("Max degree of parallelism");
		public static readonly Prop ParallelismCostThreshold = P("Parallelism cost threshold");
		public static readonly Prop Locks = P("Locks");
		public static readonly Prop FullTextUpgradeOption = P("Full text upgrade option");
		// Server Sql Security
		public static readonly Prop ClrEnabled = P("CLR enabled", Style.TickCross);
		/// <summary>
		/// Derives "clrstrictsecurity"; the names from here on are all derived from their titles.
		/// </summary>
		public static readonly Prop ClrStrictSecurity = P("CLR strict security", Style.TickCross);
		public static readonly Prop MinServerMemory = P("Min server memory");
		public static readonly Prop MaxServerMemory = P("Max server memory");

		// Trusted Assemblies
		public static readonly Prop Hash = P("SHA-512 Hash", Style.Hexadecimal);
		/// <summary>
		/// The last declaration and the last writer of "description", replacing the entry
		/// registered by Description.
		/// </summary>
		public static readonly Prop TrustedAssemblyDescription = P("Description");
	}
}
