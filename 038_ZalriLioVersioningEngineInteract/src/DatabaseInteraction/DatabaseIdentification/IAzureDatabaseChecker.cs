using ZalriLio.Versioning.Engine.Api.TransactSql;

namespace ZalriLio.Versioning.Engine.Core.DatabaseInteraction.DatabaseIdentification
{
    /// <summary>
    /// Tells whether a target is an Azure SQL database: from the project's SqlDsp, or by asking the
    /// server behind a connection string.
    /// </summary>
    public interface IAzureDatabaseChecker
    {
        bool IsDatabaseAzure(SqlDsp sqlDsp);

        bool IsDatabaseAzure(string connectionString);
    }
}
