// Stand-in for the comparison engine's Role (ZalriLio.SQLCompare.Engine): a model object; registration fills only what the dependency viewer reads.

using System.Collections.Generic;

namespace ZalriLio.SQLCompare.Engine
{
    public class Role : ScriptableDatabaseObject
    {
        public Role(Database database, string owner, string name) : base(database, owner, name)
        {
        }

        public string DefaultSchema { get; set; }
        public List<IDatabaseObject> Members { get; } = new List<IDatabaseObject>();

        public DatabaseLevelPermissions DatabaseLevelPermissions { get; set; }

        public override ObjectType ObjectType { get { return ObjectType.Role; } }
    }
}
