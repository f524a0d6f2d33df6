/*
 * Contract for objects that carry a guarded connection string and a server instance name.
 */
namespace ZalriLio.DLMAutomation.Shared.Sql
{
    public interface IHaveConnectionString
    {
        Security.GuardedString ConnectionString { get; }
        string ServerInstance { get; }
    }
}
