// Stand-in for the comparison engine's Indexes collection (ZalriLio.SQLCompare.Engine).

namespace ZalriLio.SQLCompare.Engine
{
    public class Indexes : KeyedCollection<Index>
    {
    }
}
