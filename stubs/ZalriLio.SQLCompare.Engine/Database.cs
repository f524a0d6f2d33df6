// Stand-in for the comparison engine's Database (ZalriLio.SQLCompare.Engine): the model of one
// database. RegisterForDependencyViewer reads a live database's catalog through SqlClient: its
// tables, views, procedures and functions (schema, name, object id, definition, the columns of
// tables and views) and the expression dependencies between them. Every other collection stays
// empty. SaveToDisk/LoadFromDisk keep what it holds in a plain XML file.

using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Xml;
using ZalriLio.Legacy.ProgressTasks;
using ZalriLio.SQLCompare.Engine.Model.Dependencies;
using ZalriLio.SQLCompare.Engine.Model.DatabaseObjects.Meta;
using ZalriLio.Shared.ComparisonInterfaces;

namespace ZalriLio.SQLCompare.Engine
{
    public class Database : IDisposable
    {
        private const string ObjectsSql =
            "SELECT o.object_id, s.name, o.name, o.type, o.is_ms_shipped, m.definition " +
            "FROM sys.objects o JOIN sys.schemas s ON s.schema_id = o.schema_id " +
            "LEFT JOIN sys.sql_modules m ON m.object_id = o.object_id " +
            "WHERE o.type IN ('U', 'V', 'P', 'FN', 'IF', 'TF') ORDER BY s.name, o.name";
        private const string ColumnsSql =
            "SELECT c.object_id, c.name FROM sys.columns c JOIN sys.objects o ON o.object_id = c.object_id " +
            "WHERE o.type IN ('U', 'V') ORDER BY c.object_id, c.column_id";
        private const string DependenciesSql =
            "SELECT d.referencing_id, d.referenced_id, d.referenced_server_name, d.referenced_database_name, " +
            "d.referenced_schema_name, d.referenced_entity_name FROM sys.sql_expression_dependencies d";

        private readonly Dictionary<int, Stack<string[]>> m_DependencyStacks = new Dictionary<int, Stack<string[]>>();

        public StatusEventHandler Status;

        public string Name { get; private set; }
        public bool IsCaseSensitive { get; private set; }
        public ConnectionProperties ConnectionProperties { get; private set; }
        public Metadata Metadata { get; } = new Metadata();
        public ExtendedProperties ExtendedProperties { get; } = new ExtendedProperties();
        public Permissions Permissions { get; } = new Permissions();
        public bool IsAzure { get; set; }
        public SQLVersion MajorVersion { get; set; }
        public SQLVersion ServerMajorVersion { get; set; }
        public DependenciesGraph DependenciesGraph { get; private set; } = new DependenciesGraph();

        public Tables Tables { get; } = new Tables();
        public Views Views { get; } = new Views();
        public KeyedCollection<StoredProcedure> StoredProcedures { get; } = new KeyedCollection<StoredProcedure>();
        public KeyedCollection<Function> Functions { get; } = new KeyedCollection<Function>();
        public KeyedCollection<Default> Defaults { get; } = new KeyedCollection<Default>();
        public KeyedCollection<Synonym> Synonyms { get; } = new KeyedCollection<Synonym>();
        public KeyedCollection<Rule> Rules { get; } = new KeyedCollection<Rule>();
        public KeyedCollection<Role> Roles { get; } = new KeyedCollection<Role>();
        public KeyedCollection<User> Users { get; } = new KeyedCollection<User>();
        public KeyedCollection<UserDefinedType> UserDefinedTypes { get; } = new KeyedCollection<UserDefinedType>();
        public KeyedCollection<ClrAssembly> Assemblies { get; } = new KeyedCollection<ClrAssembly>();
        public KeyedCollection<AsymmetricKey> AsymmetricKeys { get; } = new KeyedCollection<AsymmetricKey>();
        public KeyedCollection<Certificate> Certificates { get; } = new KeyedCollection<Certificate>();
        public KeyedCollection<Contract> Contracts { get; } = new KeyedCollection<Contract>();
        public KeyedCollection<DdlTrigger> DdlTriggers { get; } = new KeyedCollection<DdlTrigger>();
        public EventNotifications EventNotifications { get; } = new EventNotifications();
        public FullTextCatalogs FullTextCatalogs { get; } = new FullTextCatalogs();
        public KeyedCollection<FullTextStoplist> FullTextStoplists { get; } = new KeyedCollection<FullTextStoplist>();
        public KeyedCollection<MessageType> MessageTypes { get; } = new KeyedCollection<MessageType>();
        public KeyedCollection<PartitionFunction> PartitionFunctions { get; } = new KeyedCollection<PartitionFunction>();
        public PartitionSchemes PartitionSchemes { get; } = new PartitionSchemes();
        public Queues Queues { get; } = new Queues();
        public KeyedCollection<Route> Routes { get; } = new KeyedCollection<Route>();
        public KeyedCollection<Schema> Schemas { get; } = new KeyedCollection<Schema>();
        public KeyedCollection<SearchPropertyList> SearchPropertyLists { get; } = new KeyedCollection<SearchPropertyList>();
        public KeyedCollection<Sequence> Sequences { get; } = new KeyedCollection<Sequence>();
        public Services Services { get; } = new Services();
        public KeyedCollection<ServiceBinding> ServiceBindings { get; } = new KeyedCollection<ServiceBinding>();
        public KeyedCollection<SymmetricKey> SymmetricKeys { get; } = new KeyedCollection<SymmetricKey>();
        public KeyedCollection<XmlSchemaCollection> XmlSchemaCollections { get; } = new KeyedCollection<XmlSchemaCollection>();

        /// <summary>True when the server's collation compares case-sensitively.</summary>
        public static bool RetrieveCaseInformationFromLiveDatabase(SqlConnection connection)
        {
            bool close = connection.State != System.Data.ConnectionState.Open;
            if (close)
                connection.Open();
            try
            {
                using (SqlCommand command = new SqlCommand("SELECT CONVERT(nvarchar(128), DATABASEPROPERTYEX(DB_NAME(), 'Collation'))", connection))
                {
                    string collation = command.ExecuteScalar() as string;
                    return collation != null && collation.IndexOf("_CS_", StringComparison.OrdinalIgnoreCase) >= 0;
                }
            }
            finally
            {
                if (close)
                    connection.Close();
            }
        }

        public void RegisterForDependencyViewer(ConnectionProperties connectionProperties, Options options)
        {
            ConnectionProperties = connectionProperties;
            Name = connectionProperties.DatabaseName;
            Metadata.SetMetadata(new DatabaseName(Name));
            Metadata.SetMetadata(new ServerName(connectionProperties.ServerName));
            IsCaseSensitive = (options & Options.CaseSensitiveObjectDefinition) != 0;
            OnStatus("Connecting to " + connectionProperties.ServerName, 0);
            using (SqlConnection connection = new SqlConnection(connectionProperties.ConnectionString))
            {
                connection.Open();
                OnStatus("Reading objects", 20);
                Dictionary<int, ScriptableDatabaseObject> byId = new Dictionary<int, ScriptableDatabaseObject>();
                using (SqlCommand command = new SqlCommand(ObjectsSql, connection))
                using (SqlDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        ScriptableDatabaseObject obj = Add(reader.GetString(3).Trim(), reader.GetString(1), reader.GetString(2));
                        obj.SysobjectID = reader.GetInt32(0);
                        obj.IsSystemObject = reader.GetBoolean(4);
                        obj.Definition = reader.IsDBNull(5) ? null : reader.GetString(5);
                        byId[obj.SysobjectID] = obj;
                    }
                }
                OnStatus("Reading columns", 50);
                using (SqlCommand command = new SqlCommand(ColumnsSql, connection))
                using (SqlDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        ScriptableDatabaseObject parent;
                        if (byId.TryGetValue(reader.GetInt32(0), out parent))
                            AddField((ViewTableSuperClass)parent, reader.GetString(1));
                    }
                }
                OnStatus("Reading dependencies", 75);
                using (SqlCommand command = new SqlCommand(DependenciesSql, connection))
                using (SqlDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        AddExpressionDependency(reader.GetInt32(0), reader.IsDBNull(1) ? (int?)null : reader.GetInt32(1), new string[]
                        {
                            reader.IsDBNull(5) ? null : reader.GetString(5),
                            reader.IsDBNull(4) ? null : reader.GetString(4),
                            reader.IsDBNull(3) ? null : reader.GetString(3),
                            reader.IsDBNull(2) ? null : reader.GetString(2),
                        });
                    }
                }
            }
            OnStatus("Registered", 100);
        }

        /// <summary>Per object id, the names (last part first) that its definition refers to.</summary>
        public IDictionary<int, Stack<string[]>> GetDependencyStacks()
        {
            return m_DependencyStacks;
        }

        /// <summary>Pairs this database's objects with <paramref name="other"/>'s by type and name.</summary>
        public Differences CompareWith(Database other, Options options)
        {
            StringComparison comparison = (options & Options.CaseSensitiveObjectDefinition) != 0
                ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            Dictionary<string, ScriptableDatabaseObject> right = new Dictionary<string, ScriptableDatabaseObject>(StringComparer.OrdinalIgnoreCase);
            foreach (ScriptableDatabaseObject obj in other.AllObjects)
                right[obj.ObjectType + obj.FullyQualifiedName] = obj;

            Differences differences = new Differences();
            foreach (ScriptableDatabaseObject left in AllObjects)
            {
                ScriptableDatabaseObject match;
                string key = left.ObjectType + left.FullyQualifiedName;
                if (!right.TryGetValue(key, out match))
                {
                    differences.Add(new Difference(DifferenceType.LeftOnly, left, null));
                    continue;
                }
                right.Remove(key);
                bool same = string.Equals(left.Definition, match.Definition, comparison);
                differences.Add(new Difference(same ? DifferenceType.Same : DifferenceType.Different, left, match));
            }
            foreach (ScriptableDatabaseObject obj in right.Values)
                differences.Add(new Difference(DifferenceType.RightOnly, null, obj));
            return differences;
        }

        public void SaveToDisk(string path)
        {
            XmlWriterSettings settings = new XmlWriterSettings { Indent = true };
            using (XmlWriter writer = XmlWriter.Create(path, settings))
            {
                writer.WriteStartElement("Database");
                writer.WriteAttributeString("name", Name ?? "");
                writer.WriteAttributeString("server", ConnectionProperties == null ? "" : ConnectionProperties.ServerName);
                writer.WriteAttributeString("caseSensitive", IsCaseSensitive ? "true" : "false");
                foreach (ScriptableDatabaseObject obj in AllObjects)
                {
                    writer.WriteStartElement("Object");
                    writer.WriteAttributeString("type", obj.ObjectType.ToString());
                    writer.WriteAttributeString("id", obj.SysobjectID.ToString());
                    writer.WriteAttributeString("owner", obj.Owner);
                    writer.WriteAttributeString("name", obj.Name);
                    writer.WriteAttributeString("system", obj.IsSystemObject ? "true" : "false");
                    ViewTableSuperClass viewTable = obj as ViewTableSuperClass;
                    if (viewTable != null)
                        foreach (Field field in viewTable.Fields)
                            writer.WriteElementString("Field", field.Name);
                    if (obj.Definition != null)
                        writer.WriteElementString("Definition", obj.Definition);
                    writer.WriteEndElement();
                }
                foreach (KeyValuePair<int, ArrayList> edge in DependenciesGraph.Edges)
                    foreach (int parent in edge.Value)
                    {
                        writer.WriteStartElement("Dependency");
                        writer.WriteAttributeString("from", edge.Key.ToString());
                        writer.WriteAttributeString("to", parent.ToString());
                        writer.WriteEndElement();
                    }
                foreach (KeyValuePair<int, Stack<string[]>> stack in m_DependencyStacks)
                    foreach (string[] parts in stack.Value)
                    {
                        writer.WriteStartElement("Reference");
                        writer.WriteAttributeString("from", stack.Key.ToString());
                        for (int i = 0; i < parts.Length; i++)
                            if (parts[i] != null)
                                writer.WriteAttributeString("part" + i, parts[i]);
                        writer.WriteEndElement();
                    }
                writer.WriteEndElement();
            }
        }

        public void LoadFromDisk(string path)
        {
            XmlDocument document = new XmlDocument { XmlResolver = null };
            document.Load(path);
            XmlElement root = document.DocumentElement;
            Name = root.GetAttribute("name");
            IsCaseSensitive = root.GetAttribute("caseSensitive") == "true";
            ConnectionProperties = new ConnectionProperties { ServerName = root.GetAttribute("server"), DatabaseName = Name };
            Metadata.SetMetadata(new DatabaseName(Name));
            Metadata.SetMetadata(new ServerName(ConnectionProperties.ServerName));
            foreach (XmlElement element in root.SelectNodes("Object"))
            {
                ObjectType type = (ObjectType)Enum.Parse(typeof(ObjectType), element.GetAttribute("type"));
                ScriptableDatabaseObject obj = Add(TypeCode(type), element.GetAttribute("owner"), element.GetAttribute("name"));
                obj.SysobjectID = int.Parse(element.GetAttribute("id"));
                obj.IsSystemObject = element.GetAttribute("system") == "true";
                XmlNode definition = element.SelectSingleNode("Definition");
                obj.Definition = definition == null ? null : definition.InnerText;
                foreach (XmlElement field in element.SelectNodes("Field"))
                    AddField((ViewTableSuperClass)obj, field.InnerText);
            }
            foreach (XmlElement element in root.SelectNodes("Dependency"))
                DependenciesGraph.AddDependency(int.Parse(element.GetAttribute("from")), int.Parse(element.GetAttribute("to")));
            foreach (XmlElement element in root.SelectNodes("Reference"))
            {
                string[] parts = new string[4];
                for (int i = 0; i < parts.Length; i++)
                    parts[i] = element.HasAttribute("part" + i) ? element.GetAttribute("part" + i) : null;
                AddDependencyName(int.Parse(element.GetAttribute("from")), parts);
            }
        }

        public void Dispose()
        {
            Status = null;
        }

        /// <summary>The objects registration fills, in a fixed order.</summary>
        internal IEnumerable<ScriptableDatabaseObject> AllObjects
        {
            get
            {
                foreach (Table table in Tables) yield return table;
                foreach (View view in Views) yield return view;
                foreach (StoredProcedure procedure in StoredProcedures) yield return procedure;
                foreach (Function function in Functions) yield return function;
            }
        }

        private ScriptableDatabaseObject Add(string typeCode, string owner, string name)
        {
            switch (typeCode)
            {
                case "U":
                    Table table = new Table(this, owner, name);
                    Tables.Add(table);
                    return table;
                case "V":
                    View view = new View(this, owner, name);
                    Views.Add(view);
                    return view;
                case "P":
                    StoredProcedure procedure = new StoredProcedure(this, owner, name);
                    StoredProcedures.Add(procedure);
                    return procedure;
                default:
                    Function function = new Function(this, owner, name);
                    Functions.Add(function);
                    return function;
            }
        }

        private static string TypeCode(ObjectType type)
        {
            switch (type)
            {
                case ObjectType.Table: return "U";
                case ObjectType.View: return "V";
                case ObjectType.StoredProcedure: return "P";
                default: return "FN";
            }
        }

        private void AddField(ViewTableSuperClass parent, string name)
        {
            parent.Fields.Add(new Field(this, parent.FullyQualifiedName, name));
        }

        /// <summary>
        /// One sys.sql_expression_dependencies row: the referenced object's parents in the graph are the
        /// objects that depend on it (as the dependency viewer reads them), and the referencing object
        /// keeps the referenced name (last part first).
        /// </summary>
        internal void AddExpressionDependency(int referencing, int? referenced, string[] referencedName)
        {
            if (referenced.HasValue)
                DependenciesGraph.AddDependency(referenced.Value, referencing);
            AddDependencyName(referencing, referencedName);
        }

        private void AddDependencyName(int objectId, string[] parts)
        {
            Stack<string[]> stack;
            if (!m_DependencyStacks.TryGetValue(objectId, out stack))
                m_DependencyStacks[objectId] = stack = new Stack<string[]>();
            stack.Push(parts);
        }

        private void OnStatus(string message, int percentage)
        {
            StatusEventHandler status = Status;
            if (status != null)
                status(this, new StatusEventArgs(message, percentage));
        }
    }
}
