// Stand-in for the comparison engine's Fields collection (ZalriLio.SQLCompare.Engine).

namespace ZalriLio.SQLCompare.Engine
{
    public class Fields : KeyedCollection<Field>
    {
    }
}
