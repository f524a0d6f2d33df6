// Stand-in for the comparison facade's schema comparison (ReadyRoll.Comparison.IComparison):
// BuildFromDifferences turns the differences against a scripts folder into file actions that
// write the first database's object scripts (or delete the files of objects it lacks), keeping a
// log and the messages and warnings for each object; its execution block drops what the second
// database has and creates what the first has, for each difference.

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ZalriLio.Versioning.Engine.Api;

namespace ReadyRoll.Comparison
{
    public interface IScriptDatabaseInformation
    {
    }

    public interface IScriptSynchronizationAction
    {
        /// <summary>The file to write; settable so callers can move it.</summary>
        string FileName { get; set; }

        DatabaseObjectType ObjectType { get; }

        /// <summary>The text to write, or null when the file is to be deleted.</summary>
        string Script { get; }
    }

    public interface IScriptSynchronizationActions
    {
        /// <summary>The actions keyed by the file each was first given.</summary>
        IDictionary<string, IScriptSynchronizationAction> SynchronizationActions { get; }

        void Check();

        void Execute();
    }

    public interface IComparison
    {
        IScriptSynchronizationActions ScriptSynchronizationActions { get; }

        /// <summary>The script that makes the second database like the first.</summary>
        IExecutionBlock ExecutionBlock { get; }

        /// <summary>
        /// The stand-in writes no change categories and applies no green cone, so those two flags
        /// change nothing.
        /// </summary>
        void BuildFromDifferences(IDatabaseDifferences differences, IComparisonOptions options, bool selectedOnly = true,
            IScriptDatabaseInformation information = null, bool createCategories = false, bool applyGreenCone = false);

        /// <summary>The script files of a folder-registered database's objects, each after those it depends on.</summary>
        IList<FileInfo> GetProgrammableObjectDeploymentOrder(IDatabase database);

        IEnumerable<string> GetLog();

        IEnumerable<string> GetMessages(IDatabaseObject databaseObject);

        IEnumerable<string> GetWarnings(IDatabaseObject databaseObject);
    }

    public sealed class ScriptDatabaseInformation : IScriptDatabaseInformation
    {
    }

    public interface IExecutionBlock
    {
        Stream GetStream();
    }

    public sealed class ExecutionBlock : IExecutionBlock
    {
        private readonly string m_Sql;

        public ExecutionBlock(string sql)
        {
            m_Sql = sql;
        }

        public Stream GetStream() => new MemoryStream(Encoding.UTF8.GetBytes(m_Sql));
    }

    public sealed class ScriptSynchronizationAction : IScriptSynchronizationAction
    {
        public string FileName { get; set; }

        public DatabaseObjectType ObjectType { get; set; }

        public string Script { get; set; }
    }

    public sealed class ScriptSynchronizationActions : IScriptSynchronizationActions
    {
        public IDictionary<string, IScriptSynchronizationAction> SynchronizationActions { get; } = new Dictionary<string, IScriptSynchronizationAction>(StringComparer.OrdinalIgnoreCase);

        public void Check()
        {
            var clash = SynchronizationActions.Values.GroupBy(a => Path.GetFullPath(a.FileName), StringComparer.OrdinalIgnoreCase).FirstOrDefault(g => g.Count() > 1);
            if (clash != null)
                throw new InvalidOperationException($"More than one object would be written to {clash.Key}.");
            var missing = SynchronizationActions.Values.FirstOrDefault(a => a.Script == null && !File.Exists(a.FileName));
            if (missing != null)
                throw new InvalidOperationException($"The file to delete does not exist: {missing.FileName}.");
        }

        public void Execute()
        {
            foreach (var action in SynchronizationActions.Values)
            {
                if (action.Script == null)
                {
                    File.Delete(action.FileName);
                    continue;
                }
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(action.FileName)));
                File.WriteAllText(action.FileName, action.Script + Environment.NewLine + "GO" + Environment.NewLine, new UTF8Encoding(true));
            }
        }
    }

    public sealed class Comparison : IComparison
    {
        private readonly List<string> m_Log = new List<string>();
        private readonly Dictionary<IDatabaseObject, List<string>> m_Messages = new Dictionary<IDatabaseObject, List<string>>();
        private readonly Dictionary<IDatabaseObject, List<string>> m_Warnings = new Dictionary<IDatabaseObject, List<string>>();

        public IScriptSynchronizationActions ScriptSynchronizationActions { get; } = new ScriptSynchronizationActions();

        public IExecutionBlock ExecutionBlock { get; private set; } = new ExecutionBlock(string.Empty);

        public void BuildFromDifferences(IDatabaseDifferences differences, IComparisonOptions options, bool selectedOnly = true,
            IScriptDatabaseInformation information = null, bool createCategories = false, bool applyGreenCone = false)
        {
            var folder = (differences as DatabaseDifferences)?.Database2?.ScriptFolder;
            var sql = new StringBuilder();
            foreach (var difference in differences.Where(d => d.Type != DatabaseDifferenceType.Identical && (d.Selected || !selectedOnly)))
            {
                var source = (DatabaseObject)difference.ObjectIn1;
                var target = (DatabaseObject)difference.ObjectIn2;
                if (target != null)
                    sql.Append($"DROP {DropKeyword(difference.ObjectType)} {target.FullyQualifiedName}\r\nGO\r\n");
                if (source != null)
                    sql.Append(source.ScriptObject(options)).Append("\r\nGO\r\n");
                if (folder == null)
                {
                    _add(m_Messages, difference.ObjectIn1 ?? difference.ObjectIn2, $"{(source == null ? "Dropping" : target == null ? "Creating" : "Altering")} {difference.Name}");
                    continue;
                }
                var fileName = target?.FileName ?? Path.Combine(folder, TypeFolder(difference.ObjectType),
                    (source.HasOwner() ? source.Owner + "." : string.Empty) + source.Name + ".sql");
                ScriptSynchronizationActions.SynchronizationActions[fileName] = new ScriptSynchronizationAction
                {
                    FileName = fileName, ObjectType = difference.ObjectType, Script = source?.ScriptObject(options)
                };
                var verb = difference.Type == DatabaseDifferenceType.InScript ? "Dropping" : difference.Type == DatabaseDifferenceType.Different ? "Altering" : "Creating";
                _add(m_Messages, difference.ObjectIn1 ?? difference.ObjectIn2, $"{verb} {difference.Name}");
                if (difference.ObjectType == DatabaseObjectType.Table && target != null)
                {
                    foreach (var column in target.Columns.Where(c => source == null || !source.Columns.Any(s => string.Equals(s.Name, c.Name, StringComparison.OrdinalIgnoreCase))))
                        _add(m_Warnings, target, $"The column [{column.Name}] on table {target.FullyQualifiedName} will be dropped; the data in it will be lost.");
                }
            }
            ExecutionBlock = new ExecutionBlock(sql.ToString());
        }

        public IList<FileInfo> GetProgrammableObjectDeploymentOrder(IDatabase database)
        {
            var objects = database.GetObjectMap().ToDictionary(p => p.Key, p => (DatabaseObject)p.Value);
            var dependsOn = database.GetDependsOnRelationships().ToLookup(p => p.Key, p => p.Value);
            var ordered = new List<FileInfo>();
            var visited = new HashSet<int>();
            void Visit(int id)
            {
                if (!visited.Add(id) || !objects.TryGetValue(id, out var obj))
                    return;
                foreach (var dependency in dependsOn[id])
                    Visit(dependency);
                if (obj.FileName != null && ordered.All(f => f.FullName != Path.GetFullPath(obj.FileName)))
                    ordered.Add(new FileInfo(obj.FileName));
            }
            foreach (var id in objects.Keys.OrderBy(k => k))
                Visit(id);
            return ordered;
        }

        /// <summary>The keyword that names the object's kind in a DROP statement.</summary>
        private static string DropKeyword(DatabaseObjectType type)
        {
            switch (type)
            {
                case DatabaseObjectType.StoredProcedure: return "PROCEDURE";
                case DatabaseObjectType.UserDefinedType: return "TYPE";
                case DatabaseObjectType.DdlTrigger: return "TRIGGER";
                case DatabaseObjectType.SecurityPolicy: return "SECURITY POLICY";
            }
            return type.ToString().ToUpperInvariant();
        }

        public IEnumerable<string> GetLog() => m_Log;

        public IEnumerable<string> GetMessages(IDatabaseObject databaseObject) => _get(m_Messages, databaseObject);

        public IEnumerable<string> GetWarnings(IDatabaseObject databaseObject) => _get(m_Warnings, databaseObject);

        /// <summary>The folder a new script of the type goes in, e.g. "Tables" or "Stored Procedures".</summary>
        public static string TypeFolder(DatabaseObjectType type)
        {
            switch (type)
            {
                case DatabaseObjectType.StoredProcedure: return "Stored Procedures";
                case DatabaseObjectType.UserDefinedType: return "Types";
                case DatabaseObjectType.SecurityPolicy: return "Security Policies";
            }
            return type + "s";
        }

        private void _add(Dictionary<IDatabaseObject, List<string>> map, IDatabaseObject databaseObject, string text)
        {
            if (!map.TryGetValue(databaseObject, out var list))
                map[databaseObject] = list = new List<string>();
            list.Add(text);
            m_Log.Add(text);
        }

        private static IEnumerable<string> _get(Dictionary<IDatabaseObject, List<string>> map, IDatabaseObject databaseObject)
        {
            return databaseObject != null && map.TryGetValue(databaseObject, out var list) ? list : Enumerable.Empty<string>();
        }
    }
}
