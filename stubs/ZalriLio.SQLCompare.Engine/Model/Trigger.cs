// Stand-in for the comparison engine's Trigger (ZalriLio.SQLCompare.Engine): a model object; registration fills only what the dependency viewer reads.

namespace ZalriLio.SQLCompare.Engine
{
    public class Trigger : ScriptableDatabaseObject
    {
        public Trigger(Database database, string owner, string name) : base(database, owner, name)
        {
        }

        public bool After { get; set; }
        public bool Delete { get; set; }
        public bool Insert { get; set; }
        public bool Update { get; set; }
        public bool InsteadOf { get; set; }
        public bool NotForReplication { get; set; }
        public bool FirstDeleteTrigger { get; set; }
        public bool FirstInsertTrigger { get; set; }
        public bool FirstUpdateTrigger { get; set; }
        public bool LastDeleteTrigger { get; set; }
        public bool LastInsertTrigger { get; set; }
        public bool LastUpdateTrigger { get; set; }

        public override ObjectType ObjectType { get { return ObjectType.Trigger; } }
    }
}
