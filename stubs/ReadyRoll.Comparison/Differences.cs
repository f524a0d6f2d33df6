// Stand-in for the comparison facade's differences (ReadyRoll.Comparison): what CompareWith finds
// for each pair of objects, the first database being the "connection" side and the second the
// "script" side.

using System.Collections;
using System.Collections.Generic;
using ZalriLio.Versioning.Engine.Api;

namespace ReadyRoll.Comparison
{
    public enum DatabaseDifferenceType
    {
        Identical,
        Different,
        InConnection,
        InScript
    }

    public interface IDatabaseDifference
    {
        IDatabaseObject ObjectIn1 { get; }

        IDatabaseObject ObjectIn2 { get; }

        DatabaseObjectType ObjectType { get; }

        /// <summary>The fully qualified name of the object.</summary>
        string Name { get; }

        DatabaseDifferenceType Type { get; }

        bool Selected { get; set; }

        /// <summary>False for objects that SQL Server will not change inside a transaction.</summary>
        bool PermitsTransaction();
    }

    public interface IDatabaseDifferences : IEnumerable<IDatabaseDifference>
    {
        /// <summary>The first (source) database of the comparison.</summary>
        IDatabase Database1 { get; }
    }

    public sealed class DatabaseDifference : IDatabaseDifference
    {
        public DatabaseDifference(IDatabaseObject objectIn1, IDatabaseObject objectIn2, DatabaseDifferenceType type)
        {
            ObjectIn1 = objectIn1;
            ObjectIn2 = objectIn2;
            Type = type;
        }

        public IDatabaseObject ObjectIn1 { get; }

        public IDatabaseObject ObjectIn2 { get; }

        public DatabaseObjectType ObjectType => (ObjectIn1 ?? ObjectIn2).Type;

        public string Name => (ObjectIn1 ?? ObjectIn2).FullyQualifiedName;

        public DatabaseDifferenceType Type { get; }

        public bool Selected { get; set; }

        public bool PermitsTransaction()
        {
            return ObjectType != DatabaseObjectType.FullTextCatalog && ObjectType != DatabaseObjectType.FullTextStoplist
                && ObjectType != DatabaseObjectType.SearchPropertyList;
        }
    }

    public sealed class DatabaseDifferences : IDatabaseDifferences
    {
        private readonly List<IDatabaseDifference> m_Differences = new List<IDatabaseDifference>();

        public DatabaseDifferences(Database database1, Database database2)
        {
            Database1 = database1;
            Database2 = database2;
        }

        public Database Database1 { get; }

        public Database Database2 { get; }

        IDatabase IDatabaseDifferences.Database1 => Database1;

        public void Add(IDatabaseDifference difference) => m_Differences.Add(difference);

        public IEnumerator<IDatabaseDifference> GetEnumerator() => m_Differences.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
