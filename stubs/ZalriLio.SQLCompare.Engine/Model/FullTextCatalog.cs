// Stand-in for the comparison engine's FullTextCatalog (ZalriLio.SQLCompare.Engine): a model object; registration fills only what the dependency viewer reads.

using System.Collections.Generic;

namespace ZalriLio.SQLCompare.Engine
{
    public class FullTextCatalog : ScriptableDatabaseObject
    {
        public FullTextCatalog(Database database, string owner, string name) : base(database, owner, name)
        {
        }

        public string FileGroup { get; set; }
        public List<ViewTableSuperClass> ViewsAndTables { get; } = new List<ViewTableSuperClass>();

        public bool IsAccentSensitive { get; set; }
        public bool IsDefault { get; set; }
        public string Path { get; set; }

        public override ObjectType ObjectType { get { return ObjectType.FullTextCatalog; } }
    }
}
