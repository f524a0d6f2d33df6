// Stand-in for the comparison engine's PartitionFunction (ZalriLio.SQLCompare.Engine): a model object; registration fills only what the dependency viewer reads.

namespace ZalriLio.SQLCompare.Engine
{
    public class PartitionFunction : ScriptableDatabaseObject
    {
        public PartitionFunction(Database database, string owner, string name) : base(database, owner, name)
        {
        }

        public bool OnRight { get; set; }
        public object Values { get; set; }

        public override ObjectType ObjectType { get { return ObjectType.PartitionFunction; } }
    }
}
