// Stand-in for the comparison engine's CheckConstraint (ZalriLio.SQLCompare.Engine): a table's
// check constraint. Registration reads none; the collection stays empty.

namespace ZalriLio.SQLCompare.Engine
{
    public class CheckConstraint
    {
        public string Name { get; set; }
        public string Text { get; set; }
        public bool NoCheck { get; set; }
        public bool NotForReplication { get; set; }
        public Fields Fields { get; } = new Fields();
    }
}
