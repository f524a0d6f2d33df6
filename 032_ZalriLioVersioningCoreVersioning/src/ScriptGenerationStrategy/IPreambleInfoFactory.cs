/*
 * Contract for building a script preamble of type T; the out modifier makes the interface
 * covariant in T.
 */
using ZalriLio.Versioning.Core.Connections.ConnectionStrategies;

namespace ZalriLio.Versioning.Core.VersioningProjectMigrations.ScriptGenerationStrategy
{
    internal interface IPreambleInfoFactory<out T>
    {
        T GetPreambleInfo(
            IDatabaseConnectionStrategy connectionStrategy,
            string databaseName,
            string projectFolderPath
            );
    }
}
