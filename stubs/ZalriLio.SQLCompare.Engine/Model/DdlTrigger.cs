// Stand-in for the comparison engine's DdlTrigger (ZalriLio.SQLCompare.Engine): a model object; registration fills only what the dependency viewer reads.

namespace ZalriLio.SQLCompare.Engine
{
    public class DdlTrigger : ScriptableDatabaseObject
    {
        public DdlTrigger(Database database, string owner, string name) : base(database, owner, name)
        {
        }

        public EventTypes EventTypes { get; set; }

        public override ObjectType ObjectType { get { return ObjectType.DdlTrigger; } }
    }
}
