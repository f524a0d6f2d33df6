// Stand-in for the comparison engine's XmlIndex (ZalriLio.SQLCompare.Engine.Model.XmlIndexes): an
// index on an xml column. Registration reads none.

namespace ZalriLio.SQLCompare.Engine.Model.XmlIndexes
{
    public class XmlIndex : Index
    {
        public XmlIndex(Database database, string owner, string name) : base(database, owner, name)
        {
        }

        public string XmlIndexType { get; set; }
    }
}
