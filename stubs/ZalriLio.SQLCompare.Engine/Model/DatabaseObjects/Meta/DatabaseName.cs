// Stand-in for the comparison engine's DatabaseName metadata (ZalriLio.SQLCompare.Engine.Model.DatabaseObjects.Meta).

namespace ZalriLio.SQLCompare.Engine.Model.DatabaseObjects.Meta
{
    public class DatabaseName
    {
        public DatabaseName(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
