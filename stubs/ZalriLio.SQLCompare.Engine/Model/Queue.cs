// Stand-in for the comparison engine's Queue (ZalriLio.SQLCompare.Engine): a model object; registration fills only what the dependency viewer reads.

namespace ZalriLio.SQLCompare.Engine
{
    public class Queue : SchemaObject
    {
        public Queue(Database database, string owner, string name) : base(database, owner, name)
        {
        }

        public EventNotifications EventNotifications { get; } = new EventNotifications();
        public Services Services { get; } = new Services();
        public string FileGroup { get; set; }
        public string ActivationProcedure { get; set; }

        public bool ActivationEnabled { get; set; }
        public bool EnqueueEnabled { get; set; }
        public bool ReceiveEnabled { get; set; }
        public bool RetentionEnabled { get; set; }
        public ExecuteAs ExecuteAsType { get; set; }
        public int MaxReaders { get; set; }

        public override ObjectType ObjectType { get { return ObjectType.Queue; } }
    }
}
