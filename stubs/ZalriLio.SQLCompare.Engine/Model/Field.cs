// Stand-in for the comparison engine's Field (ZalriLio.SQLCompare.Engine): a model object; registration fills only what the dependency viewer reads.

namespace ZalriLio.SQLCompare.Engine
{
    public class Field : DatabaseObject
    {
        public Field(Database database, string owner, string name) : base(database, owner, name)
        {
        }

        public string TypeName { get; set; }
        public string TypeSchemaName { get; set; }
        public SqlType SqlType { get; set; }
        public Rule Rule { get; set; }
        public Default Default { get; set; }

        public override ObjectType ObjectType { get { return ObjectType.Field; } }
    }
}
