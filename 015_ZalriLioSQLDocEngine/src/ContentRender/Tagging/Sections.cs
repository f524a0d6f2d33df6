/*
 * Static catalogue of the document's sections, each a Section with an anchor, a display title and
 * sometimes an image. Most fields are built by S or SI, which also record the section in a
 * dictionary keyed by anchor, so sections can be looked up by name through GetSection and
 * TryGetSection and listed through GetSectionNames. The index subtypes are built by Sub, which
 * shares the "indexes" anchor but leaves them out of the dictionary. Everything is set up by
 * static field initialisers when the class is first used.
 */
using System;
using System.Collections.Generic;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Tagging
{
    public class Sections
    {
        /// <summary>
        /// Declared before every section field because static initialisers run in text order and S
        /// and SI add to this dictionary while they run.
        /// </summary>
        private static readonly Dictionary<string, Section> s_SectionNamesToSections = new Dictionary<string, Section>();

        public static readonly Section Description = S("description", "MS_Description");

        public static readonly Section QuickLinks = S("quicklinks", "Quick Links");
        public static readonly Section Permissions = S("permissions", "Permissions");
        public static readonly Section ExtendedProperties = S("extendedproperties", "Extended Properties");
        public static readonly Section DatabaseLevelPermissions = S("databaselevelpermissions", "Database Level Permissions");
        public static readonly Section Parameters = S("parameters", "Parameters");
        public static readonly Section SQLScript = S("sqlscript", "SQL Script");
        public static readonly Section Properties = S("properties", "Properties");
        public static readonly Section DatabaseProperties = S("dbproperties", "Database Properties");
        public static readonly Section DatabaseOptions = S("dboptions", "Database Options");
        public static readonly Section ServerProperties = S("serverproperties", "Server Properties");
        public static readonly Section ServerSettings = S("serversettings", "Server Settings");
        public static readonly Section AdvancedServerSettings = S("advancedserversettings", "Advanced Server Settings");
        public static readonly Section TrustedAssemblies = S("trustedassemblies", "Trusted Assemblies");
        public static readonly Section RelatedFiles = S("relatedfiles", "Related Files");
        public static readonly Section FileInformation = S("files", "Files");
        public static readonly Section MethodSignatures = S("methodsignatures", "Method Signatures");
        public static readonly Section MessageUsages = S("messageusages", "Message Usages");
        public static readonly Section Services = S("services", "Dependent Services");
        public static readonly Section Members = S("members", "Members");
        public static readonly Section EventTypes = S("eventtypes", "Event Types");
        public static readonly Section Tables = S("tables", "Tables");
        public static readonly Section Values = S("values", "Values");
        public static readonly Section Contracts = S("contracts", "Contracts");
        public static readonly Section EventNotifications = S("eventnotifications", "Event Notifications");
        public static readonly Section FileGroups = S("filegroups", "File Groups");
        public static readonly Section DependentColumns = S("dependentcolumns", "Dependent Columns");
        public static readonly Section DependentFunctions = S("dependentfunctions", "Dependent Functions");
        public static readonly Section DependentStoredProcedures = S("dependentstoredprocedures", "Dependent Stored Procedures");
        public static readonly Section Databases = S("databases", "Databases");
        public static readonly Section ProjectInformation = S("projectinformation", "Project Information");
        public static readonly Section ObjectTypes = S("objecttypes", "Object Types");
        public static readonly Section Columns = S("columns", "Columns");
        public static readonly Section ComputedColumns = S("computedcolumns", "Computed columns");

        /// <summary>
        /// SI is S plus an image file name for the section.
        /// </summary>
        public static readonly Section Indexes = SI("indexes", "Indexes", "Index.png");
        public static readonly Section Statistics = SI("statistics", "Statistics", "statistics.png");
        public static readonly Section SpatialIndexes = S("spatialindexes", "Spatial Indexes");
        public static readonly Section Triggers = SI("triggers", "Triggers", "Trigger_Table.png");
        public static readonly Section CheckConstraints = SI("checkconstraints", "Check Constraints", "c-constraint.png");
        public static readonly Section ForeignKeys = SI("foreignkeys", "Foreign Keys", "fk.png");

        public static readonly Section UsedBy = S("usedby", "Used By");
        public static readonly Section Uses = S("uses", "Uses");
        public static readonly Section Objects = S("objects", "Objects");
        public static readonly Section SectionsToInclude = S("sections", "Sections to include");

        /// <summary>
        /// Sub does not register, so these can share the "indexes" anchor without a duplicate-key
        /// error, and a lookup of "indexes" yields Indexes.
        /// </summary>
        public static readonly Section ClusterPrimaryKey = Sub("indexes", "Cluster Primary Key", "pkcluster.png");
        public static readonly Section ClusterKey = Sub("indexes", "Cluster Key", "cluster.png");
        public static readonly Section PrimaryKey = Sub("indexes", "Primary Key", "pk.png");

        /// <summary>
        /// Registered like the others, but with no title.
        /// </summary>
        public static readonly Section SystemObjects = S("sysobjects", null);

        /// <summary>
        /// Returns null for a null name; any other name that was never registered throws
        /// KeyNotFoundException, and keys match case-sensitively, so "Columns" fails where
        /// "columns" returns Columns.
        /// </summary>
        public static Section GetSection(string name)
        {
            return name == null ? null : s_SectionNamesToSections[name];
        }

        /// <summary>
        /// Never throws on lookup: a null or unknown name returns false with section null, while
        /// "columns" returns true with Columns.
        /// </summary>
        public static bool TryGetSection(string name, out Section section)
        {
            section = null;
            return name != null && s_SectionNamesToSections.TryGetValue(name, out section);
        }

        /// <summary>
        /// Holds only anchors added by S and SI, so the Sub sections are absent.
        /// </summary>
        internal static IEnumerable<string> GetSectionNames()
            => s_SectionNamesToSections.Keys;

        private static Section S(string anchor, string title)
        {
            var s = new Section(anchor, title);
            // Dictionary.Add throws on a repeated anchor, so two sections with the same anchor
            // would make the type fail to initialise.
            s_SectionNamesToSections.Add(anchor, s);
            return s;
        }

        private static Section SI(string anchor, string title, string image)
        {
            var s = new Section(anchor, title, image);
            s_SectionNamesToSections.Add(anchor, s);
            return s;
        }
        /// <summary>
        /// Builds a Section with an image but leaves it out of the dictionary.
        /// </summary>
        private static Section Sub(string anchor, string title, string image)
        {
            var s = new Section(anchor, title, image);
            return s;
        }
    }
}
