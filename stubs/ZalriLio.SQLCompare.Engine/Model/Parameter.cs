// Stand-in for the comparison engine's Parameter (ZalriLio.SQLCompare.Engine): a model object; registration fills only what the dependency viewer reads.

namespace ZalriLio.SQLCompare.Engine
{
    public class Parameter : DatabaseObject
    {
        public Parameter(Database database, string owner, string name) : base(database, owner, name)
        {
        }

        public string TypeName { get; set; }
        public SqlType SqlType { get; set; }

        public override ObjectType ObjectType { get { return ObjectType.None; } }
    }
}
