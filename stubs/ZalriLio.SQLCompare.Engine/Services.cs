// Stand-in for the comparison engine's Services collection (ZalriLio.SQLCompare.Engine).

namespace ZalriLio.SQLCompare.Engine
{
    public class Services : KeyedCollection<Service>
    {
    }
}
