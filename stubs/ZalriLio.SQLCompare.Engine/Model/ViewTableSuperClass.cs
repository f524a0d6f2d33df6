// Stand-in for the comparison engine's ViewTableSuperClass (ZalriLio.SQLCompare.Engine): what
// tables and views share: columns, indexes and DML triggers.

namespace ZalriLio.SQLCompare.Engine
{
    public abstract class ViewTableSuperClass : SchemaObject
    {
        protected ViewTableSuperClass(Database database, string owner, string name) : base(database, owner, name)
        {
        }

        public Fields Fields { get; } = new Fields();
        public Indexes Indexes { get; } = new Indexes();
        public FullTextStoplist FullTextStoplist { get; set; }
        public KeyedCollection<Trigger> Triggers { get; } = new KeyedCollection<Trigger>();
    }
}
