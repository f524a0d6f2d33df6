/*
 * Contract for reading a migration log state string through a connection string, and for comparing
 * a given state with the one stored there.
 */
namespace ZalriLio.Versioning.Engine.Api.ProjectDeployment
{
    public interface IMigrationLogStateRetriever
    {
        string GetState(string connectionString, string migrationLogSchemaName);

        MigrationLogStateComparisonResult HasStateChanged(string connectionString, string migrationLogSchemaName, string migrationLogState);
    }
}
