// Stand-in for the comparison engine's Synonym (ZalriLio.SQLCompare.Engine): a model object; registration fills only what the dependency viewer reads.

namespace ZalriLio.SQLCompare.Engine
{
    public class Synonym : SchemaObject
    {
        public Synonym(Database database, string owner, string name) : base(database, owner, name)
        {
        }

        public string ReferencedName { get; set; }

        public override ObjectType ObjectType { get { return ObjectType.Synonym; } }
    }
}
