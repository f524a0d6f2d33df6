// Stand-in for the comparison engine's User (ZalriLio.SQLCompare.Engine): a model object; registration fills only what the dependency viewer reads.

namespace ZalriLio.SQLCompare.Engine
{
    public class User : ScriptableDatabaseObject
    {
        public User(Database database, string owner, string name) : base(database, owner, name)
        {
        }

        public string DefaultSchema { get; set; }
        public string Certificate { get; set; }
        public string AsymmetricKey { get; set; }

        public DatabaseLevelPermissions DatabaseLevelPermissions { get; set; }
        public string LoginName { get; set; }
        public string UserType { get; set; }

        public override ObjectType ObjectType { get { return ObjectType.User; } }
    }
}
