// Stand-in for the comparison engine's Queues collection (ZalriLio.SQLCompare.Engine).

namespace ZalriLio.SQLCompare.Engine
{
    public class Queues : KeyedCollection<Queue>
    {
    }
}
