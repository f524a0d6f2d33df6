/*
 * Byte-sized choice of results view: none, by difference type, or object type.
 */
namespace ZalriLio.SQLCompare.Engine
{
    public enum ViewMode : byte
    {
        None = 0,
        TypeOfDifference = 1,
        TypeOfObject = 2
    }
}
