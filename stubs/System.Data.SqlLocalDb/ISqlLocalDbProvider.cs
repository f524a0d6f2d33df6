// Stands in for System.Data.SqlLocalDb's ISqlLocalDbProvider (a LocalDB library not served here).
namespace System.Data.SqlLocalDb
{
    public interface ISqlLocalDbProvider
    {
        ISqlLocalDbInstance GetOrCreateInstance(string instanceName);
    }
}
