// Stand-in for the comparison engine's Parameter (ZalriLio.SQLCompare.Engine): a model object; registration fills only what the dependency viewer reads.

namespace ZalriLio.SQLCompare.Engine
{
    public class Parameter : ScriptableDatabaseObject
    {
        public Parameter(Database database, string owner, string name) : base(database, owner, name)
        {
        }

        public string TypeName { get; set; }
        public SqlType SqlType { get; set; }

        public string DefaultValue { get; set; }
        public bool HasDefaultValue { get; set; }
        public bool IsOutput { get; set; }
        public int DefinedSize { get; set; }
        public int Precision { get; set; }
        public int Scale { get; set; }

        public override ObjectType ObjectType { get { return ObjectType.None; } }
    }
}
