// Stand-in for the comparison engine's FullTextStoplist (ZalriLio.SQLCompare.Engine): a model object; registration fills only what the dependency viewer reads.

namespace ZalriLio.SQLCompare.Engine
{
    public class FullTextStoplist : ScriptableDatabaseObject
    {
        public FullTextStoplist(Database database, string owner, string name) : base(database, owner, name)
        {
        }

        public override ObjectType ObjectType { get { return ObjectType.FullTextStoplist; } }
    }
}
