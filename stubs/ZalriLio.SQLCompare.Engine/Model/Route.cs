// Stand-in for the comparison engine's Route (ZalriLio.SQLCompare.Engine): a model object; registration fills only what the dependency viewer reads.

namespace ZalriLio.SQLCompare.Engine
{
    public class Route : ScriptableDatabaseObject
    {
        public Route(Database database, string owner, string name) : base(database, owner, name)
        {
        }

        public string RemoteServiceName { get; set; }

        public string Address { get; set; }
        public string BrokerInstance { get; set; }
        public string MirrorAddress { get; set; }
        public bool HasLifeTime { get; set; }
        public System.DateTime Lifetime { get; set; }

        public override ObjectType ObjectType { get { return ObjectType.Route; } }
    }
}
