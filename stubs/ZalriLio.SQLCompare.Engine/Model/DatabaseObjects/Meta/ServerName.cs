// Stand-in for the comparison engine's ServerName metadata (ZalriLio.SQLCompare.Engine.Model.DatabaseObjects.Meta).

namespace ZalriLio.SQLCompare.Engine.Model.DatabaseObjects.Meta
{
    public class ServerName
    {
        public ServerName(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
