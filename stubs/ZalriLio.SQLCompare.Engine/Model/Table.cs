// Stand-in for the comparison engine's Table (ZalriLio.SQLCompare.Engine): a model object; registration fills only what the dependency viewer reads.

using System.Collections.Generic;

namespace ZalriLio.SQLCompare.Engine
{
    public class Table : ViewTableSuperClass
    {
        public Table(Database database, string owner, string name) : base(database, owner, name)
        {
        }

        public ForeignKeys ForeignKeys { get; } = new ForeignKeys();
        public CheckConstraints CheckConstraints { get; } = new CheckConstraints();
        public IReadOnlyDictionary<int, DataCompression> DataCompressionPartitions { get; set; }
        public bool HasFullTextIndex { get; set; }
        public Index KeyIndexForFullTextIndex { get; set; }
        public bool IsPartitioned { get; set; }
        public PartitionScheme PartitionScheme { get; set; }
        public string FileGroup { get; set; }
        public string FilestreamFileGroup { get; set; }
        public string TextFileGroup { get; set; }

        public FullTextCatalog CatalogUsedForFullTextIndex { get; set; }
        public string HistoryTableFullyQualifiedName { get; set; }
        public bool IsMemoryOptimized { get; set; }
        public Field PartitionedField { get; set; }
        public Model.DatabaseObjects.TablesViews.Enums.RemoteDataArchiveState RemoteDataArchiveState { get; set; }
        public Model.DatabaseObjects.TablesViews.Enums.TemporalType TemporalType { get; set; }

        public override ObjectType ObjectType { get { return ObjectType.Table; } }
    }
}
