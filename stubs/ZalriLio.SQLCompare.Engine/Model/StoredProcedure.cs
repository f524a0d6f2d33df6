// Stand-in for the comparison engine's StoredProcedure (ZalriLio.SQLCompare.Engine): a model object; registration fills only what the dependency viewer reads.

namespace ZalriLio.SQLCompare.Engine
{
    public class StoredProcedure : DatabaseObject
    {
        public StoredProcedure(Database database, string owner, string name) : base(database, owner, name)
        {
        }

        public KeyedCollection<Parameter> Parameters { get; } = new KeyedCollection<Parameter>();
        public bool CLRObject { get; set; }

        public override ObjectType ObjectType { get { return ObjectType.StoredProcedure; } }
    }
}
