// Stand-in for the comparison engine's SearchPropertyList (ZalriLio.SQLCompare.Engine): a model object; registration fills only what the dependency viewer reads.

namespace ZalriLio.SQLCompare.Engine
{
    public class SearchPropertyList : ScriptableDatabaseObject
    {
        public SearchPropertyList(Database database, string owner, string name) : base(database, owner, name)
        {
        }

        public override ObjectType ObjectType { get { return ObjectType.SearchPropertyList; } }
    }
}
