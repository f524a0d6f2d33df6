// Stand-in for the comparison engine's Views collection (ZalriLio.SQLCompare.Engine).

namespace ZalriLio.SQLCompare.Engine
{
    public class Views : KeyedCollection<View>
    {
    }
}
