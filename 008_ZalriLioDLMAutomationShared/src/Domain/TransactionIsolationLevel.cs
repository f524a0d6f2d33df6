/*
 * Lists five transaction isolation levels, numbered from zero in declaration order.
 */
namespace ZalriLio.DLMAutomation.Shared.Domain
{
    public enum TransactionIsolationLevel
    {
        Serializable,
        Snapshot,
        RepeatableRead,
        ReadCommitted,
        ReadUncommitted
    }
}
