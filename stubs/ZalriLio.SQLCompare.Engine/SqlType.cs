// Stand-in for the comparison engine's SqlType (ZalriLio.SQLCompare.Engine): the kind of a
// column's or parameter's type, as far as the callers tell them apart.

namespace ZalriLio.SQLCompare.Engine
{
    public enum SqlType
    {
        Unknown,
        Binary,
        Char,
        DateTime2,
        DateTimeOffset,
        Decimal,
        Image,
        NChar,
        NText,
        NVarChar,
        Numeric,
        Text,
        Time,
        UniqueIdentifier,
        VarBinary,
        VarChar,
        Xml,
        Udt,
        CLRUserDefinedType,
        TableType,
        DataTable,
        CustomType,
        PartialType,
    }
}
