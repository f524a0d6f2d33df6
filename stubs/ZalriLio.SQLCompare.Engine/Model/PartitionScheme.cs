// Stand-in for the comparison engine's PartitionScheme (ZalriLio.SQLCompare.Engine): a model object; registration fills only what the dependency viewer reads.

namespace ZalriLio.SQLCompare.Engine
{
    public class PartitionScheme : ScriptableDatabaseObject
    {
        public PartitionScheme(Database database, string owner, string name) : base(database, owner, name)
        {
        }

        public FileGroups FileGroups { get; } = new FileGroups();
        public PartitionFunction Function { get; set; }

        public override ObjectType ObjectType { get { return ObjectType.PartitionScheme; } }
    }
}
