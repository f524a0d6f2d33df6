// Stands in for System.Data.SqlLocalDb's SqlLocalDbException (a LocalDB library not served here).
namespace System.Data.SqlLocalDb
{
    public class SqlLocalDbException : Exception
    {
        public SqlLocalDbException(string message) : base(message)
        {
        }
    }
}
