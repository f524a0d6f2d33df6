// Stand-in for the comparison engine's ExecuteAs (ZalriLio.SQLCompare.Engine): the values its callers name.

namespace ZalriLio.SQLCompare.Engine
{
    public enum ExecuteAs
    {
        Caller,
        Dbo,
        Guest,
        Owner,
        User,
    }
}
