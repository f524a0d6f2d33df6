// Stand-in for the comparison facade's schema comparison (ReadyRoll.Comparison.IComparison):
// BuildFromDifferences turns the differences against a scripts folder into file actions that
// write the first database's object scripts (or delete the files of objects it lacks), keeping a
// log and the messages and warnings for each object.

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

        void BuildFromDifferences(IDatabaseDifferences differences, IComparisonOptions options, bool selectedOnly, IScriptDatabaseInformation information);

        IEnumerable<string> GetLog();

        IEnumerable<string> GetMessages(IDatabaseObject databaseObject);

        IEnumerable<string> GetWarnings(IDatabaseObject databaseObject);
    }

    public sealed class ScriptDatabaseInformation : IScriptDatabaseInformation
    {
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

        public void BuildFromDifferences(IDatabaseDifferences differences, IComparisonOptions options, bool selectedOnly, IScriptDatabaseInformation information)
        {
            var folder = (differences as DatabaseDifferences)?.Database2?.ScriptFolder;
            if (folder == null)
                throw new InvalidOperationException("Scripts can only be built from differences against a scripts folder.");
            foreach (var difference in differences.Where(d => d.Type != DatabaseDifferenceType.Identical && (d.Selected || !selectedOnly)))
            {
                var source = (DatabaseObject)difference.ObjectIn1;
                var target = (DatabaseObject)difference.ObjectIn2;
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
