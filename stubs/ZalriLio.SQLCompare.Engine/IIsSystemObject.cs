// Stand-in for the comparison engine's IIsSystemObject (ZalriLio.SQLCompare.Engine): an object
// that may be one of SQL Server's own.

namespace ZalriLio.SQLCompare.Engine
{
    public interface IIsSystemObject
    {
        bool IsSystemObject { get; }
    }
}
