// Stand-in for the comparison engine's StoredProcedure (ZalriLio.SQLCompare.Engine): a model object; registration fills only what the dependency viewer reads.

namespace ZalriLio.SQLCompare.Engine
{
    public class StoredProcedure : SchemaObject
    {
        public StoredProcedure(Database database, string owner, string name) : base(database, owner, name)
        {
        }

        public Parameters Parameters { get; } = new Parameters();

        public override ObjectType ObjectType { get { return ObjectType.StoredProcedure; } }
    }
}
