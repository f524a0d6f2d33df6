// Stand-in for the comparison engine's Function (ZalriLio.SQLCompare.Engine): a model object; registration fills only what the dependency viewer reads.

namespace ZalriLio.SQLCompare.Engine
{
    public class Function : SchemaObject
    {
        public Function(Database database, string owner, string name) : base(database, owner, name)
        {
        }

        public Fields ReturnFields { get; set; }
        public Parameter ReturnParameter { get; set; }
        public Parameters Parameters { get; } = new Parameters();

        public bool NullOnNullInput { get; set; }

        public override ObjectType ObjectType { get { return ObjectType.Function; } }
    }
}
