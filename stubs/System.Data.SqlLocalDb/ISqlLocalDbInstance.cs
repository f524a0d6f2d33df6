// Stands in for System.Data.SqlLocalDb's ISqlLocalDbInstance (a LocalDB library not served here).
namespace System.Data.SqlLocalDb
{
    public interface ISqlLocalDbInstance
    {
        string NamedPipe { get; }

        void Start();
    }
}
