// Stand-in for the comparison engine's UserDefinedType (ZalriLio.SQLCompare.Engine): a model object; registration fills only what the dependency viewer reads.

namespace ZalriLio.SQLCompare.Engine
{
    public class UserDefinedType : SchemaObject
    {
        public UserDefinedType(Database database, string owner, string name) : base(database, owner, name)
        {
        }

        public Table TypeTable { get; set; }
        public Rule Rule { get; set; }
        public Default Default { get; set; }

        public bool AllowNulls { get; set; }
        public string BaseTypeName { get; set; }
        public int Length { get; set; }
        public SqlType SqlType { get; set; }

        public override ObjectType ObjectType { get { return ObjectType.UserDefinedType; } }
    }
}
