/*
 * Common view of a target database: connection info, existence and Azure flags, file paths and
 * internal server name.
 */
using ZalriLio.Versioning.Engine.Api.DatabaseInteraction;

namespace ZalriLio.Versioning.Core.Connections.ConnectionStrategies
{
    public interface IDatabaseConnectionStrategy
    {
        DatabaseConnectionInfo DatabaseConnectionInfo { get; }
        bool DatabaseExists { get; }
        bool IsAzure { get; }
        DatabasePaths GetDatabasePaths();
        string GetInternalServerName();
    }
}
