// Stand-in for the comparison engine's Route (ZalriLio.SQLCompare.Engine): a model object; registration fills only what the dependency viewer reads.

namespace ZalriLio.SQLCompare.Engine
{
    public class Route : DatabaseObject
    {
        public Route(Database database, string owner, string name) : base(database, owner, name)
        {
        }

        public string RemoteServiceName { get; set; }

        public override ObjectType ObjectType { get { return ObjectType.Route; } }
    }
}
