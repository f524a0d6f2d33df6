// Stand-in for the comparison engine's SQLVersion (ZalriLio.SQLCompare.Engine): the values its callers name.

namespace ZalriLio.SQLCompare.Engine
{
    public enum SQLVersion
    {
        SQLVERSION60,
        SQLVERSION70,
        SQLVERSION80,
        SQLVERSION90,
        SQLVERSION100,
        SQLVERSION110,
        SQLVERSION120,
        SQLVERSION130,
        SQLVERSION140,
    }
}
