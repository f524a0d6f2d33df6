// Stand-in for the comparison engine's Schema (ZalriLio.SQLCompare.Engine): a model object; registration fills only what the dependency viewer reads.

namespace ZalriLio.SQLCompare.Engine
{
    public class Schema : ScriptableDatabaseObject
    {
        public Schema(Database database, string owner, string name) : base(database, owner, name)
        {
        }

        public override ObjectType ObjectType { get { return ObjectType.Schema; } }
    }
}
