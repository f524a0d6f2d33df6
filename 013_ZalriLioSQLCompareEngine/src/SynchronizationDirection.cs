/*
 * Direction of synchronization: from side 1 to side 2, or the reverse.
 */
namespace ZalriLio.SQLCompare.Engine
{
    public enum SynchronizationDirection
    {
        From1To2,
        From2To1
    }
}
