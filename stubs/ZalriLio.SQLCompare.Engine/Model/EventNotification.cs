// Stand-in for the comparison engine's EventNotification (ZalriLio.SQLCompare.Engine): a model object; registration fills only what the dependency viewer reads.

namespace ZalriLio.SQLCompare.Engine
{
    public class EventNotification : ScriptableDatabaseObject
    {
        public EventNotification(Database database, string owner, string name) : base(database, owner, name)
        {
        }

        public string ServiceName { get; set; }

        public string BrokerInstance { get; set; }
        public bool FanIn { get; set; }
        public EventTypes EventTypes { get; set; }

        public override ObjectType ObjectType { get { return ObjectType.EventNotification; } }
    }
}
