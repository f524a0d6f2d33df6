// Stand-in for the comparison engine's EventType (ZalriLio.SQLCompare.Engine): an event a DDL
// trigger or event notification fires on.

namespace ZalriLio.SQLCompare.Engine
{
    public class EventType
    {
        public string Name { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
