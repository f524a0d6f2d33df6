// Stand-in for the comparison engine's ClrAssembly (ZalriLio.SQLCompare.Engine): a model object; registration fills only what the dependency viewer reads.

namespace ZalriLio.SQLCompare.Engine
{
    public class ClrAssembly : ScriptableDatabaseObject
    {
        public ClrAssembly(Database database, string owner, string name) : base(database, owner, name)
        {
        }

        public System.Collections.Generic.List<ClrFile> Files { get; } = new System.Collections.Generic.List<ClrFile>();
        public string CLRName { get; set; }
        public string PermissionSet { get; set; }
        public bool Visibility { get; set; }

        public override ObjectType ObjectType { get { return ObjectType.Assembly; } }
    }
}
