// Stand-in for the comparison engine's Queue (ZalriLio.SQLCompare.Engine): a model object; registration fills only what the dependency viewer reads.

namespace ZalriLio.SQLCompare.Engine
{
    public class Queue : DatabaseObject
    {
        public Queue(Database database, string owner, string name) : base(database, owner, name)
        {
        }

        public EventNotifications EventNotifications { get; } = new EventNotifications();
        public KeyedCollection<Service> Services { get; } = new KeyedCollection<Service>();
        public string FileGroup { get; set; }
        public string ActivationProcedure { get; set; }

        public override ObjectType ObjectType { get { return ObjectType.Queue; } }
    }
}
