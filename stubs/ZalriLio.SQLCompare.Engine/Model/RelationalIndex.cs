// Stand-in for the comparison engine's RelationalIndex (ZalriLio.SQLCompare.Engine): an index of a
// table or view, or its primary key. Registration reads none; the collections stay empty.

namespace ZalriLio.SQLCompare.Engine
{
    public class RelationalIndex : Index
    {
        public RelationalIndex(Database database, string owner, string name) : base(database, owner, name)
        {
        }

        public IReadOnlyDictionary<int, DataCompression> DataCompressionPartitions { get; set; }
        public bool PrimaryKey { get; set; }
        public bool Clustered { get; set; }
        public bool Unique { get; set; }
        public bool UniqueConstraint { get; set; }
        public string Filter { get; set; }
        public Field PartitionedField { get; set; }
    }
}
