// Stand-in for the comparison engine's Index (ZalriLio.SQLCompare.Engine): a model object; registration fills only what the dependency viewer reads.

namespace ZalriLio.SQLCompare.Engine
{
    public class Index : DatabaseObject
    {
        public Index(Database database, string owner, string name) : base(database, owner, name)
        {
        }

        public bool IsPartitioned { get; set; }
        public string FileGroupOrPartitionScheme { get; set; }

        public override ObjectType ObjectType { get { return ObjectType.Index; } }
    }
}
