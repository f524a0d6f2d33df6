// Stand-in for the comparison facade's object model (ReadyRoll.Comparison): the database objects,
// tables and columns that a registered database holds, each with the script that creates it.

using System.Collections.Generic;
using System.Text.Json.Serialization;
using ZalriLio.Versioning.Engine.Api;

namespace ReadyRoll.Comparison
{
    public interface IDatabaseObject
    {
        string Name { get; }

        string Owner { get; }

        /// <summary>[owner].[name], or [name] for an object without an owner.</summary>
        string FullyQualifiedName { get; }

        DatabaseObjectType Type { get; }

        bool HasOwner();
    }

    public interface ITSqlObject : IDatabaseObject
    {
        string ScriptObject(IComparisonOptions options);
    }

    public interface IField
    {
        string Name { get; }

        /// <summary>Id of the column's default constraint, 0 when it has none.</summary>
        int DriDefaultId { get; }
    }

    public interface ITable : ITSqlObject
    {
        IEnumerable<IField> Fields { get; }
    }

    /// <summary>One block of an object's script.</summary>
    public sealed class ScriptBlock
    {
        public string Sql { get; set; }
    }

    public static class DatabaseObjectExtensions
    {
        /// <summary>The object's script as blocks; none for a missing object (the absent side of a difference).</summary>
        public static IEnumerable<ScriptBlock> ScriptObject(this IDatabaseObject databaseObject, IComparisonOptions options)
        {
            var script = (databaseObject as ITSqlObject)?.ScriptObject(options);
            return script == null ? new ScriptBlock[0] : new[] { new ScriptBlock { Sql = script } };
        }
    }

    public sealed class Field : IField
    {
        public string Name { get; set; }

        public int DriDefaultId { get; set; }

        public bool InPrimaryKey { get; set; }
    }

    public sealed class DatabaseObject : ITable
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string Owner { get; set; }

        public DatabaseObjectType Type { get; set; }

        public string Script { get; set; }

        public bool SchemaBound { get; set; }

        /// <summary>The script file the object was read from, when registered from a folder.</summary>
        public string FileName { get; set; }

        public List<Field> Columns { get; set; } = new List<Field>();

        [JsonIgnore]
        public string FullyQualifiedName => HasOwner() ? $"[{Owner}].[{Name}]" : $"[{Name}]";

        [JsonIgnore]
        public IEnumerable<IField> Fields => Columns;

        public bool HasOwner() => !string.IsNullOrEmpty(Owner);

        public string ScriptObject(IComparisonOptions options) => Script;

        public override string ToString() => FullyQualifiedName;
    }
}
