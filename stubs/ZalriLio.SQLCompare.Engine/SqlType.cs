// Stand-in for the comparison engine's SqlType (ZalriLio.SQLCompare.Engine): the kind of a
// column's or parameter's type, as far as the callers tell them apart.

namespace ZalriLio.SQLCompare.Engine
{
    public enum SqlType
    {
        Unknown,
        BuiltIn,
        Xml,
        Udt,
        TableType,
    }
}
