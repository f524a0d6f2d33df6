// Stand-in for the comparison engine's Tables collection (ZalriLio.SQLCompare.Engine).

namespace ZalriLio.SQLCompare.Engine
{
    public class Tables : KeyedCollection<Table>
    {
    }
}
