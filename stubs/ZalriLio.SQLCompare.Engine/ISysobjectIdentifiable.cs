// Stand-in for the comparison engine's ISysobjectIdentifiable (ZalriLio.SQLCompare.Engine): an
// object with an object id in the database's catalog.

namespace ZalriLio.SQLCompare.Engine
{
    public interface ISysobjectIdentifiable
    {
        int SysobjectID { get; }
    }
}
