// Stand-in for the comparison engine's Contract (ZalriLio.SQLCompare.Engine): a model object; registration fills only what the dependency viewer reads.

using System.Collections.Generic;

namespace ZalriLio.SQLCompare.Engine
{
    public class Contract : ScriptableDatabaseObject
    {
        public Contract(Database database, string owner, string name) : base(database, owner, name)
        {
        }

        public List<MessageUsage> Usages { get; } = new List<MessageUsage>();
        public Services Services { get; } = new Services();

        public override ObjectType ObjectType { get { return ObjectType.Contract; } }
    }
}
