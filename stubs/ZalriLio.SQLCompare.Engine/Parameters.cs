// Stand-in for the comparison engine's Parameters collection (ZalriLio.SQLCompare.Engine).

namespace ZalriLio.SQLCompare.Engine
{
    public class Parameters : KeyedCollection<Parameter>
    {
    }
}
