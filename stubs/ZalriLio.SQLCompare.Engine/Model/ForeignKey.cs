// Stand-in for the comparison engine's ForeignKey (ZalriLio.SQLCompare.Engine): a table's key
// columns and the table they reference. Registration reads none; the collection stays empty.

using ZalriLio.SQLCompare.Engine.Model.DatabaseObjects.TablesViews.Enums;

namespace ZalriLio.SQLCompare.Engine
{
    public class ForeignKey
    {
        public string Name { get; set; }
        public Fields Fields { get; } = new Fields();
        public Table ReferencedTable { get; set; }
        public Fields ReferencedFields { get; } = new Fields();
        public bool NoCheck { get; set; }
        public bool NotForReplication { get; set; }
        public ReferentialAction DeleteReferentialAction { get; set; }
        public ReferentialAction UpdateReferentialAction { get; set; }
    }
}
