// Stand-in for the comparison engine's Service (ZalriLio.SQLCompare.Engine): a model object; registration fills only what the dependency viewer reads.

namespace ZalriLio.SQLCompare.Engine
{
    public class Service : ScriptableDatabaseObject
    {
        public Service(Database database, string owner, string name) : base(database, owner, name)
        {
        }

        public EventNotifications EventNotifications { get; } = new EventNotifications();

        public System.Collections.Generic.List<Contract> Contracts { get; } = new System.Collections.Generic.List<Contract>();
        public Queue Queue { get; set; }

        public override ObjectType ObjectType { get { return ObjectType.Service; } }
    }
}
