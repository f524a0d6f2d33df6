// Stands in for System.Data.SqlLocalDb's ISqlLocalDbApi (a LocalDB library not served here):
// whether LocalDB is installed on this machine.
namespace System.Data.SqlLocalDb
{
    public interface ISqlLocalDbApi
    {
        bool IsLocalDBInstalled();
    }
}
