// Stand-in for the comparison engine's Region (ZalriLio.SQLCompare.Engine.Deployment): one named
// piece of a generated script.

namespace ZalriLio.SQLCompare.Engine.Deployment
{
    public class Region
    {
        public Region(string name, string sql)
        {
            Name = name;
            SQL = sql;
        }

        public string Name { get; }
        public string SQL { get; }
    }
}
