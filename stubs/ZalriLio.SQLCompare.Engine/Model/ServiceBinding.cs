// Stand-in for the comparison engine's ServiceBinding (ZalriLio.SQLCompare.Engine): a model object; registration fills only what the dependency viewer reads.

namespace ZalriLio.SQLCompare.Engine
{
    public class ServiceBinding : ScriptableDatabaseObject
    {
        public ServiceBinding(Database database, string owner, string name) : base(database, owner, name)
        {
        }

        public string UserName { get; set; }
        public string RemoteService { get; set; }

        public bool Anonymous { get; set; }

        public override ObjectType ObjectType { get { return ObjectType.ServiceBinding; } }
    }
}
