// Stand-in for the comparison engine's PartitionSchemes collection (ZalriLio.SQLCompare.Engine).

namespace ZalriLio.SQLCompare.Engine
{
    public class PartitionSchemes : KeyedCollection<PartitionScheme>
    {
    }
}
