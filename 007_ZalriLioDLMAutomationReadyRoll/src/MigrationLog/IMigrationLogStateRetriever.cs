/*
 * Reads the recorded migration-log state for a database and schema, and checks whether that state
 * still matches an expected value.
 */
using ZalriLio.Versioning.Engine.Api.ProjectDeployment;

namespace ZalriLio.DLMAutomation.ReadyRoll.MigrationLog
{
    public interface IMigrationLogStateRetriever
    {
        string GetSnapshot(string connectionString, string migrationLogSchemaName);
        MigrationLogStateComparisonResult HasStateChanged(string connectionString, string migrationLogSchemaName, string expectedMigrationLogState);
    }
}
