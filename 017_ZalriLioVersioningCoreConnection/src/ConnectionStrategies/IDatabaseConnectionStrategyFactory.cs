/*
 * Builds connection strategies: Create runs the existence and Azure checks, while CreateExistent
 * and CreateOnPremisesNonExistent let callers skip some of them.
 */
namespace ZalriLio.Versioning.Core.Connections.ConnectionStrategies
{
    public interface IDatabaseConnectionStrategyFactory
    {
        IDatabaseConnectionStrategy Create(DatabaseConnectionInfo databaseConnectionInfo);
        IDatabaseConnectionStrategy CreateExistent(DatabaseConnectionInfo databaseConnectionInfo);
        IDatabaseConnectionStrategy CreateOnPremisesNonExistent(DatabaseConnectionInfo databaseConnectionInfo);
    }
}
