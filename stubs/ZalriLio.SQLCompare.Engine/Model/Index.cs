// Stand-in for the comparison engine's Index (ZalriLio.SQLCompare.Engine): a model object; registration fills only what the dependency viewer reads.

namespace ZalriLio.SQLCompare.Engine
{
    public class Index : ScriptableDatabaseObject
    {
        public Index(Database database, string owner, string name) : base(database, owner, name)
        {
        }

        public IndexFields Fields { get; } = new IndexFields();
        public bool IsPartitioned { get; set; }
        public string FileGroupOrPartitionScheme { get; set; }

        public bool AllowPageLocks { get; set; }
        public bool AllowRowLocks { get; set; }
        public bool IsColumnstore { get; set; }
        public bool NoRecompute { get; set; }
        public bool Spatial { get; set; }
        public bool Statistics { get; set; }
        public bool Xml { get; set; }
        public int FillFactor { get; set; }

        public override ObjectType ObjectType { get { return ObjectType.Index; } }
    }
}
