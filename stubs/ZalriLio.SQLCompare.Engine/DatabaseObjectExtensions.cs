// Stand-in for the comparison engine's IDatabaseObject helpers (ZalriLio.SQLCompare.Engine).

namespace ZalriLio.SQLCompare.Engine
{
    public static class DatabaseObjectExtensions
    {
        public static bool HasOwner(this IDatabaseObject obj)
        {
            return obj.Owner != null;
        }
    }
}
