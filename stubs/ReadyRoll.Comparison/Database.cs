// Stand-in for the comparison facade's database model (ReadyRoll.Comparison.IDatabase): a live
// database registers by reading its catalog with SqlClient; a scripts folder registers each .sql
// file as the object its CREATE statement names; the model saves to and loads from JSON; and
// CompareWith pairs the objects of two models by type and name.

using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using ZalriLio.Versioning.Engine.Api;

namespace ReadyRoll.Comparison
{
    public interface IDatabase : IDisposable
    {
        IEnumerable<ITable> Tables { get; }

        /// <summary>The server, or the scripts folder for a model registered from one.</summary>
        string ServerName { get; }

        string DatabaseName { get; }

        void RegisterForSchemaComparison(ILiveConnectionInstructions instructions, IComparisonOptions options);

        /// <summary>Reads the tables and columns whose rows a data comparison then reads.</summary>
        void RegisterForDataComparison(ILiveConnectionInstructions instructions, IComparisonOptions options);

        void Register(string scriptFolder, IScriptDatabaseInformation information, IComparisonOptions options);

        void SaveToDisk(string path);

        void LoadFromDisk(string path);

        void LoadFromStream(Stream stream);

        IDatabaseDifferences CompareWith(IDatabase other, IComparisonOptions options, IComparisonFilterSettings filter);

        /// <summary>Schema-bound objects and the objects they depend on.</summary>
        IEnumerable<IDatabaseObject> GetSchemaBoundObjects();

        IEnumerable<KeyValuePair<int, IDatabaseObject>> GetObjectMap();

        /// <summary>Pairs of (dependent object id, id of the object it depends on).</summary>
        IEnumerable<KeyValuePair<int, int>> GetDependsOnRelationships();
    }

    public sealed class Database : IDatabase
    {
        private sealed class Model
        {
            public List<DatabaseObject> Objects { get; set; } = new List<DatabaseObject>();

            public List<int[]> Dependencies { get; set; } = new List<int[]>();

            public string ScriptFolder { get; set; }
        }

        private Model m_Model = new Model();

        /// <summary>The connection the model was read from; null for a folder or a saved model.</summary>
        public string ConnectionString { get; private set; }

        public string ScriptFolder => m_Model.ScriptFolder;

        public IReadOnlyList<DatabaseObject> Objects => m_Model.Objects;

        public IEnumerable<ITable> Tables => m_Model.Objects.Where(o => o.Type == DatabaseObjectType.Table);

        public void RegisterForSchemaComparison(ILiveConnectionInstructions instructions, IComparisonOptions options)
        {
            var model = new Model();
            var byId = new Dictionary<int, DatabaseObject>();
            using (var connection = new SqlConnection(instructions.ConnectionString))
            using (var command = new SqlCommand(CatalogQuery, connection))
            {
                connection.Open();
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var type = _typeFromCode(reader.GetString(3).Trim());
                        if (type == DatabaseObjectType.None)
                            continue;
                        var obj = new DatabaseObject
                        {
                            Id = reader.GetInt32(0), Owner = reader.GetString(1), Name = reader.GetString(2), Type = type,
                            Script = reader.IsDBNull(4) ? null : reader.GetString(4), SchemaBound = reader.GetBoolean(5)
                        };
                        model.Objects.Add(obj);
                        byId[obj.Id] = obj;
                    }
                    reader.NextResult();
                    var columnText = new Dictionary<int, List<string>>();
                    while (reader.Read())
                    {
                        if (!byId.TryGetValue(reader.GetInt32(0), out var table))
                            continue;
                        table.Columns.Add(new Field { Name = reader.GetString(1), DriDefaultId = reader.GetInt32(2), InPrimaryKey = reader.GetInt32(8) != 0 });
                        if (!columnText.ContainsKey(table.Id))
                            columnText[table.Id] = new List<string>();
                        columnText[table.Id].Add($"    [{reader.GetString(1)}] {_typeText(reader.GetString(3), reader.GetInt16(4), reader.GetByte(5), reader.GetByte(6))} {(reader.GetBoolean(7) ? "NULL" : "NOT NULL")}");
                    }
                    foreach (var pair in columnText)
                        byId[pair.Key].Script = $"CREATE TABLE {byId[pair.Key].FullyQualifiedName}\r\n(\r\n{string.Join(",\r\n", pair.Value)}\r\n)";
                    reader.NextResult();
                    while (reader.Read())
                        model.Dependencies.Add(new[] { reader.GetInt32(0), reader.GetInt32(1) });
                }
            }
            ConnectionString = instructions.ConnectionString;
            m_Model = model;
        }

        public string ServerName => ConnectionString == null ? ScriptFolder : new SqlConnectionStringBuilder(ConnectionString).DataSource;

        public string DatabaseName => ConnectionString == null ? string.Empty : new SqlConnectionStringBuilder(ConnectionString).InitialCatalog;

        public void RegisterForDataComparison(ILiveConnectionInstructions instructions, IComparisonOptions options) => RegisterForSchemaComparison(instructions, options);

        public void Register(string scriptFolder, IScriptDatabaseInformation information, IComparisonOptions options)
        {
            var model = new Model { ScriptFolder = Path.GetFullPath(scriptFolder) };
            var statements = new Dictionary<DatabaseObject, TSqlStatement>();
            foreach (var file in Directory.GetFiles(scriptFolder, "*.sql", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
            {
                var script = (TSqlScript)new TSql160Parser(true).Parse(new StringReader(File.ReadAllText(file)), out var errors);
                if (errors.Count != 0)
                    throw new InvalidOperationException($"Could not parse {file}: {errors[0].Message} (line {errors[0].Line})");
                foreach (var statement in script.Batches.SelectMany(b => b.Statements))
                {
                    var obj = _objectFromStatement(statement);
                    if (obj == null)
                        continue;
                    if (model.Objects.Any(o => o.Type == obj.Type && _sameName(o, obj)))
                        throw new InvalidOperationException($"The scripts folder holds a duplicate definition of {obj.FullyQualifiedName} ({file}).");
                    obj.Id = model.Objects.Count + 1;
                    obj.FileName = Path.GetFullPath(file);
                    obj.Script = string.Concat(Enumerable.Range(statement.FirstTokenIndex, statement.LastTokenIndex - statement.FirstTokenIndex + 1).Select(i => statement.ScriptTokenStream[i].Text));
                    model.Objects.Add(obj);
                    statements[obj] = statement;
                    break;
                }
            }
            foreach (var pair in statements)
            {
                var references = new NameCollector();
                pair.Value.Accept(references);
                foreach (var name in references.Names)
                {
                    var target = model.Objects.FirstOrDefault(o => o != pair.Key && o.HasOwner()
                        && string.Equals(o.Name, name.BaseIdentifier.Value, StringComparison.OrdinalIgnoreCase)
                        && string.Equals(o.Owner, name.SchemaIdentifier?.Value ?? "dbo", StringComparison.OrdinalIgnoreCase));
                    if (target != null && !model.Dependencies.Any(d => d[0] == pair.Key.Id && d[1] == target.Id))
                        model.Dependencies.Add(new[] { pair.Key.Id, target.Id });
                }
            }
            ConnectionString = null;
            m_Model = model;
        }

        public void SaveToDisk(string path)
        {
            File.WriteAllText(path, JsonSerializer.Serialize(m_Model), Encoding.UTF8);
        }

        public void LoadFromDisk(string path)
        {
            using (var stream = File.OpenRead(path))
                LoadFromStream(stream);
        }

        public void LoadFromStream(Stream stream)
        {
            m_Model = JsonSerializer.Deserialize<Model>(stream);
            ConnectionString = null;
        }

        public IDatabaseDifferences CompareWith(IDatabase other, IComparisonOptions options, IComparisonFilterSettings filter)
        {
            var second = (Database)other;
            var differences = new DatabaseDifferences(this, second);
            var unmatched = second.Objects.Where(o => !_isInternal(o, filter)).ToList();
            foreach (var obj in m_Model.Objects.Where(o => !_isInternal(o, filter)))
            {
                var match = unmatched.FirstOrDefault(o => o.Type == obj.Type && _sameName(o, obj));
                unmatched.Remove(match);
                var type = match == null ? DatabaseDifferenceType.InConnection
                    : _normalise(obj.Script, options) == _normalise(match.Script, options) ? DatabaseDifferenceType.Identical : DatabaseDifferenceType.Different;
                differences.Add(new DatabaseDifference(obj, match, type));
            }
            foreach (var obj in unmatched)
                differences.Add(new DatabaseDifference(null, obj, DatabaseDifferenceType.InScript));
            return differences;
        }

        public IEnumerable<IDatabaseObject> GetSchemaBoundObjects()
        {
            var bound = m_Model.Objects.Where(o => o.SchemaBound).Select(o => o.Id).ToList();
            var ids = new HashSet<int>(bound.Concat(m_Model.Dependencies.Where(d => bound.Contains(d[0])).Select(d => d[1])));
            return m_Model.Objects.Where(o => ids.Contains(o.Id)).ToList();
        }

        public IEnumerable<KeyValuePair<int, IDatabaseObject>> GetObjectMap()
        {
            return m_Model.Objects.Select(o => new KeyValuePair<int, IDatabaseObject>(o.Id, o)).ToList();
        }

        public IEnumerable<KeyValuePair<int, int>> GetDependsOnRelationships()
        {
            return m_Model.Dependencies.Select(d => new KeyValuePair<int, int>(d[0], d[1])).ToList();
        }

        public void Dispose()
        {
        }

        private static bool _sameName(IDatabaseObject a, IDatabaseObject b)
        {
            return string.Equals(a.FullyQualifiedName, b.FullyQualifiedName, StringComparison.OrdinalIgnoreCase);
        }

        private static bool _isInternal(DatabaseObject obj, IComparisonFilterSettings filter)
        {
            return filter != null && string.Equals(obj.Owner, filter.InternalObjMigrationLogSchemaName, StringComparison.OrdinalIgnoreCase)
                && new[] { filter.InternalObjMigrationTableName, filter.InternalObjMigrationViewName, filter.InternalObjSnapshotTableName }
                    .Contains(obj.Name, StringComparer.OrdinalIgnoreCase);
        }

        private static string _normalise(string script, IComparisonOptions options)
        {
            script = (script ?? string.Empty).Trim();
            if (options.Contains(Facade.ComparisonOptions.IgnoreComments))
                script = Regex.Replace(script, @"--[^\r\n]*|/\*.*?\*/", string.Empty, RegexOptions.Singleline);
            if (options.Contains(Facade.ComparisonOptions.IgnoreWhiteSpace))
                script = Regex.Replace(script, @"\s+", " ").Trim();
            return options.Contains(Facade.ComparisonOptions.CaseSensitiveObjectDefinition) ? script : script.ToUpperInvariant();
        }

        private static DatabaseObject _objectFromStatement(TSqlStatement statement)
        {
            switch (statement)
            {
                case CreateTableStatement table:
                    var obj = _named(table.SchemaObjectName, DatabaseObjectType.Table);
                    var keys = table.Definition.TableConstraints.OfType<UniqueConstraintDefinition>().Where(c => c.IsPrimaryKey)
                        .SelectMany(c => c.Columns).Select(c => c.Column.MultiPartIdentifier.Identifiers.Last().Value).ToList();
                    obj.Columns.AddRange(table.Definition.ColumnDefinitions.Select(c => new Field
                    {
                        Name = c.ColumnIdentifier.Value,
                        InPrimaryKey = keys.Contains(c.ColumnIdentifier.Value) || c.Constraints.OfType<UniqueConstraintDefinition>().Any(k => k.IsPrimaryKey)
                    }));
                    return obj;
                case ViewStatementBody view:
                    var v = _named(view.SchemaObjectName, DatabaseObjectType.View);
                    v.SchemaBound = view.ViewOptions.Any(o => o.OptionKind == ViewOptionKind.SchemaBinding);
                    return v;
                case FunctionStatementBody function:
                    var f = _named(function.Name, DatabaseObjectType.Function);
                    f.SchemaBound = function.Options.Any(o => o.OptionKind == FunctionOptionKind.SchemaBinding);
                    return f;
                case ProcedureStatementBody procedure:
                    return _named(procedure.ProcedureReference.Name, DatabaseObjectType.StoredProcedure);
                case TriggerStatementBody trigger:
                    return _named(trigger.Name, DatabaseObjectType.Trigger);
                case SecurityPolicyStatement policy when policy.ActionType == SecurityPolicyActionType.Create:
                    return _named(policy.Name, DatabaseObjectType.SecurityPolicy);
                case CreateSequenceStatement sequence:
                    return _named(sequence.Name, DatabaseObjectType.Sequence);
                case CreateSynonymStatement synonym:
                    return _named(synonym.Name, DatabaseObjectType.Synonym);
                case CreateSchemaStatement schema:
                    return new DatabaseObject { Name = schema.Name.Value, Type = DatabaseObjectType.Schema };
            }
            return null;
        }

        private static DatabaseObject _named(SchemaObjectName name, DatabaseObjectType type)
        {
            return new DatabaseObject { Owner = name.SchemaIdentifier?.Value ?? "dbo", Name = name.BaseIdentifier.Value, Type = type };
        }

        private static DatabaseObjectType _typeFromCode(string code)
        {
            switch (code)
            {
                case "U": return DatabaseObjectType.Table;
                case "V": return DatabaseObjectType.View;
                case "P": return DatabaseObjectType.StoredProcedure;
                case "FN": case "IF": case "TF": case "FS": case "FT": return DatabaseObjectType.Function;
                case "TR": return DatabaseObjectType.Trigger;
                case "SO": return DatabaseObjectType.Sequence;
                case "SN": return DatabaseObjectType.Synonym;
                case "SP": return DatabaseObjectType.SecurityPolicy;
            }
            return DatabaseObjectType.None;
        }

        private static string _typeText(string type, short maxLength, byte precision, byte scale)
        {
            switch (type)
            {
                case "varchar": case "char": case "varbinary": case "binary":
                    return maxLength == -1 ? $"{type}(max)" : $"{type}({maxLength})";
                case "nvarchar": case "nchar":
                    return maxLength == -1 ? $"{type}(max)" : $"{type}({maxLength / 2})";
                case "decimal": case "numeric":
                    return $"{type}({precision}, {scale})";
            }
            return type;
        }

        private sealed class NameCollector : TSqlFragmentVisitor
        {
            public readonly List<SchemaObjectName> Names = new List<SchemaObjectName>();

            public override void ExplicitVisit(SchemaObjectName node)
            {
                Names.Add(node);
            }
        }

        private const string CatalogQuery = @"
SELECT o.object_id, s.name, o.name, o.type, OBJECT_DEFINITION(o.object_id), CAST(ISNULL(m.is_schema_bound, 0) AS bit)
FROM sys.objects o JOIN sys.schemas s ON s.schema_id = o.schema_id LEFT JOIN sys.sql_modules m ON m.object_id = o.object_id
WHERE o.is_ms_shipped = 0 AND (o.parent_object_id = 0 OR o.type = 'TR');
SELECT c.object_id, c.name, c.default_object_id, TYPE_NAME(c.user_type_id), c.max_length, c.precision, c.scale, c.is_nullable,
    CASE WHEN EXISTS (SELECT 1 FROM sys.indexes i JOIN sys.index_columns ic ON ic.object_id = i.object_id AND ic.index_id = i.index_id
        WHERE i.is_primary_key = 1 AND i.object_id = c.object_id AND ic.column_id = c.column_id) THEN 1 ELSE 0 END
FROM sys.columns c JOIN sys.tables t ON t.object_id = c.object_id ORDER BY c.object_id, c.column_id;
SELECT referencing_id, referenced_id FROM sys.sql_expression_dependencies WHERE referenced_id IS NOT NULL;";
    }
}
