#if !LEGACY_OPERATION_AVAILABLE
using ZalriLio.DLMAutomation.Shared.OS;
#endif

namespace ZalriLio.DLMAutomation.Shared.Sql
{
#if !LEGACY_OPERATION_AVAILABLE
    public interface IDatabaseExistenceChecker
    {
        bool CheckDatabaseExists(string connectionString);
    }
#endif
}
