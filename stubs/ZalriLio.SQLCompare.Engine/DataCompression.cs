// Stand-in for the comparison engine's DataCompression (ZalriLio.SQLCompare.Engine): the values its callers name.

namespace ZalriLio.SQLCompare.Engine
{
    public enum DataCompression
    {
        None,
        Row,
        Page,
        Columnstore,
        ColumnstoreArchive,
    }
}
