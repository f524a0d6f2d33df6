/*
 * Declares the documentation engine and the enums used to sort objects into folders and types and
 * to choose how startup behaves. The engine hands out a UriHelper, a database manager and a
 * dependency viewer manager. It refreshes and lists databases, serves HTML pages and error pages
 * as APIResponses, and documents a whole project through GoDocument. It is both disposable and
 * cancellable itself. Each SQLDocObjectType value carries a description attribute that holds its
 * display strings.
 */
using System;
using System.Collections.Generic;
using ZalriLio.Legacy.ProgressTasks;
using ZalriLio.SQLCompare.Engine;
using ZalriLio.SQLDoc.Engine.API;
using ZalriLio.SQLDoc.Engine.Attributes;
using ZalriLio.SQLDoc.Engine.ObjectTree;
using ZalriLio.SQLDoc.Engine.Project;
using ZalriLio.SQLDoc.Engine.Utils;
using ZalriLio.Shared.SQL.Server;

namespace ZalriLio.SQLDoc.Engine
{
    public interface IDocumentationEngine : IDisposable, ICancellable
    {
        /// <summary>
        /// The engine exposes a UriHelper, and so does every project through IProjectOptions.
        /// </summary>
        UriHelper UriHelper { get; }

        IDatabaseManager DatabaseManager { get; }

        IDependencyViewerManager DependencyViewerManager { get; }

        /// <summary>
        /// Takes a data source together with a separate ICancellable, so a caller can stop the
        /// refresh.
        /// </summary>
        [DoNotCaptureVariables]
        bool RefreshDatabases(IDataSource datasource, ICancellable cancel);

        List<ProjectItem> GetDatabases(IProject project, SQLServerEx server);

        bool HasBeenDocumented(IProject project);

        /// <summary>
        /// Answers one APIRequest for the given project with a page stream; ErrorPageStream does
        /// the same for an exception.
        /// </summary>
        APIResponse HtmlPageStream(IProject project, APIRequest request);

        /// <summary>
        /// Documents the project against the named server and returns a ProgressExecResult, not a
        /// plain value.
        /// </summary>
        ProgressExecResult GoDocument(IProject project, string serverName);

        /// <summary>
        /// Whether documentation can be generated depends only on the OutputStyle passed in.
        /// </summary>
        bool CanGenerateDocumenation(OutputStyle style);

        string GetPathToGeneratedDocument(IProject project);

        /// <summary>
        /// optionalDbon defaults to null, so callers may leave out a DBONodeHelper.
        /// </summary>
        DatabaseObjectNode FindNodeFromDatabaseObject(IProject project, ProjectItem item, DatabaseObject databaseObject, DBONodeHelper optionalDbon = null);

        /// <summary>
        /// Takes the same project-and-server pair as GetDatabases.
        /// </summary>
        void SetDatabaseManager(IProject project, SQLServerEx server);

        APIResponse ErrorPageStream(IProject project, Exception ex);

        void OnOutOfMemory();
    }

    /// <summary>
    /// The folder kinds that GetFolder in the stream API receives.
    /// </summary>
    public enum SQLDocFolderType
    {
        Programmability,
        ServiceBroker,
        Storage,
        Security,
        Functions,
        Types,
        Roles,
    }

    /// <summary>
    /// The values fall into ranges: Unknown is -1, None is 0, the object types run unbroken from 1
    /// to 37, and Project, Database and further kinds sit at 998 and above. Each value has a
    /// SQLDocObjectTypeDescription with a singular name, a plural name and a third string. Some
    /// also carry a fourth argument.
    /// </summary>
    public enum SQLDocObjectType
    {
        /// <summary>
        /// 0xFFFFFFFF is a uint literal too large for int, so the unchecked cast is needed for this
        /// to compile, and it gives -1.
        /// </summary>
        [SQLDocObjectTypeDescription("Unknown", "Unknown", "")]
        Unknown = unchecked((int) 0xFFFFFFFF),
        [SQLDocObjectTypeDescription("None", "None", "")]
        None    = 0,

        [SQLDocObjectTypeDescription("Table", "Tables", "Tables")]
        Table   = 1,

        [SQLDocObjectTypeDescription("Stored Procedure", "Stored Procedures", "Stored Procedures")]
        StoredProcedure = 2,

        [SQLDocObjectTypeDescription("View", "Views", "Views")]
        View            = 3,

        [SQLDocObjectTypeDescription("Default", "Defaults", "Defaults")]
        Default         = 4,

        /// <summary>
        /// A fourth string argument, "Authorization" here, is given only on some types; Role_App
        /// gives "Default Schema" instead.
        /// </summary>
        [SQLDocObjectTypeDescription("Full Text Catalog", "Full Text Catalogs", "Full Text Catalogs", "Authorization")]
        FullTextCatalog = 5,

        [SQLDocObjectTypeDescription("Scalar-valued Function", "Scalar-valued Functions", "Scalar-valued Functions")]
        Function_Scalar  = 6,

        [SQLDocObjectTypeDescription("Application Role", "Application Roles", "Application Roles", "Default Schema")]
        Role_App        = 7,

        [SQLDocObjectTypeDescription("Rule", "Rules", "Rules")]
        Rule            = 8,

        [SQLDocObjectTypeDescription("User", "Users", "Users")]
        User            = 9,

        [SQLDocObjectTypeDescription("User-Defined Type", "User-Defined Types", "User-Defined Types")]
        UserDefinedType = 10,

        [SQLDocObjectTypeDescription("Table Trigger", "Table Triggers", "Table Triggers")]
        Trigger_Table    = 11,

        [SQLDocObjectTypeDescription("Database Trigger", "Database Triggers", "Database Triggers")]
        DdlTrigger      = 12,

        [SQLDocObjectTypeDescription("Assembly", "Assemblies", "Assemblies", "Authorization")]
        Assembly        = 13,

        [SQLDocObjectTypeDescription("Synonym", "Synonyms", "Synonyms")]
        Synonym         = 14,

        [SQLDocObjectTypeDescription("XML Schema Collection", "XML Schema Collections", "XML Schema Collections")]
        XmlSchemaCollection = 15,

        // service broker
        [SQLDocObjectTypeDescription("Message Type", "Message Types", "Message Types", "Authorization")]
        MessageType     = 16,

        [SQLDocObjectTypeDescription("Contract", "Contracts", "Contracts", "Authorization")]
        Contract        = 17,

        [SQLDocObjectTypeDescription("Queue", "Queues", "Queues")]
        Queue           = 18,

        [SQLDocObjectTypeDescription("Service", "Services", "Services", "Authorization")]
        Service         = 19,

        [SQLDocObjectTypeDescription("Route", "Routes", "Routes", "Authorization")]
        Route           = 20,

        [SQLDocObjectTypeDescription("Event Notification", "Event Notifications", "Event Notifications")]
        EventNotification       = 21,

        // storage
        [SQLDocObjectTypeDescription("Partition Scheme", "Partition Schemes", "Partition Schemes")]
        PartitionScheme         = 22,

        [SQLDocObjectTypeDescription("Partition Function", "Partition Functions", "Partition Functions")]
        PartitionFunction       = 23,

        [SQLDocObjectTypeDescription("Column", "Columns", "Columns")]
        Field                   = 24,

        /// <summary>
        /// Index_Table and Index_View both use "Index"/"Indexes" and a false fourth argument, so
        /// only their numbers (25 and 1006) tell them apart.
        /// </summary>
        [SQLDocObjectTypeDescription("Index", "Indexes", "Indexes", false)]
        Index_Table             = 25,

        [SQLDocObjectTypeDescription("Schema", "Schemas", "Schemas", "Authorization")]
        Schema                  = 26,
                        
        [SQLDocObjectTypeDescription("Remote Service Binding", "Remote Service Bindings", "Remote Service Bindings", "Authorization")]
        ServiceBinding          = 27,

        [SQLDocObjectTypeDescription("Certificate", "Certificates", "Certificates", "Authorization")]
        Certificate             = 28,

        [SQLDocObjectTypeDescription("Symmetric Key", "Symmetric Keys", "Symmetric Keys", "Authorization")]
        SymmetricKey            = 29,

        [SQLDocObjectTypeDescription("Asymmetric Key", "Asymmetric Keys", "Asymmetric Keys", "Authorization")]
        AsymmetricKey           = 30,

        [SQLDocObjectTypeDescription("Foreign Key", "Foreign Keys", "Foreign Keys")]
        ForeignKey_Table        = 31,

        [SQLDocObjectTypeDescription("File Group", "File Groups", "File Groups")]
        FileGroup               = 32,

        [SQLDocObjectTypeDescription("Check Constraint", "Check Constraints", "Check Constraints")]
        CheckConstraint         = 33,

        [SQLDocObjectTypeDescription("Permission", "Permissions", "Permissions")]
        Permission              = 34,

        [SQLDocObjectTypeDescription("Full Text Stoplist", "Full Text Stoplists", "Full TextStoplists", "Authorization")]
        FullTextStoplist        = 35,


        // SQL 2012
        [SQLDocObjectTypeDescription("Sequence", "Sequences","Sequences")]
        Sequence                = 36, 

        /// <summary>
        /// SearchPropertyList closes the unbroken run from 1 to 37; the next value, Project, jumps
        /// to 998.
        /// </summary>
        [SQLDocObjectTypeDescription("Search Property List", "Search Property Lists",	"Search Property Lists")]
        SearchPropertyList      = 37, 
        // special ones
        [SQLDocObjectTypeDescription("Project", "Projects", "PRJ")]
        Project         = 998,

        /// <summary>
        /// Project and Database use short third strings, "PRJ" and "DB", where other types repeat
        /// their plural.
        /// </summary>
        [SQLDocObjectTypeDescription("Database", "Databases", "DB")]
        Database        = 999,

        /// <summary>
        /// From 1000 on, each kind pairs by name with a lower-numbered one: Role_Database with
        /// Role_App (7), Trigger_View with Trigger_Table (11), Function_Table with Function_Scalar
        /// (6), Index_View with Index_Table (25).
        /// </summary>
        [SQLDocObjectTypeDescription("Database Role", "Database Roles", "Database Roles", "Authorization")]
        Role_Database   = 1000,

        [SQLDocObjectTypeDescription("View Trigger", "View Triggers", "View Triggers")]
        Trigger_View    = 1001,

        [SQLDocObjectTypeDescription("Table-valued Function", "Table-valued Functions", "Table-valued Functions")]
        Function_Table   = 1002,

        [SQLDocObjectTypeDescription("Aggregate Function", "Aggregate Functions", "Aggregate Functions")]
        Function_Aggregate = 1003,

        [SQLDocObjectTypeDescription("Other Function", "Other Functions", "Other Functions")]
        Function_Other   = 1004,

        [SQLDocObjectTypeDescription("User-Defined Data Type", "User-Defined Data Types", "User-Defined Data Types")]
        UserDefinedDataType = 1005,

        [SQLDocObjectTypeDescription("Index", "Indexes", "Indexes", false)]
        Index_View  = 1006,

        [SQLDocObjectTypeDescription("User-Defined Table Type", "User-Defined Table Types", "User-Defined Table Types")]
        UserDefinedTableType = 1007,

        /// <summary>
        /// At 1008, Parameter is the highest value.
        /// </summary>
        [SQLDocObjectTypeDescription("Parameter", "Parameters", "Parameters")]
        Parameter = 1008
    }

    /// <summary>
    /// Three ways to start: open a project, create a new one or reopen the last one.
    /// </summary>
    public enum StartupBehaviour
    {
        OpenProject,
        CreateNewProject,
        OpenLastProject
    }
}
