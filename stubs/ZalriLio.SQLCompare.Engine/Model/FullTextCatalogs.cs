// Stand-in for the comparison engine's FullTextCatalogs collection (ZalriLio.SQLCompare.Engine).

namespace ZalriLio.SQLCompare.Engine
{
    public class FullTextCatalogs : KeyedCollection<FullTextCatalog>
    {
    }
}
