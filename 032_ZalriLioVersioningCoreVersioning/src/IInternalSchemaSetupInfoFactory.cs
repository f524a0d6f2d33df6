/*
 * Contract for building internal schema setup info from a connection strategy and project
 * settings, with an option to create the database automatically.
 */
using ZalriLio.Versioning.Core.Connections.ConnectionStrategies;
using ZalriLio.Versioning.Engine.Api.DatabaseInteraction;
using ZalriLio.Versioning.Engine.Api.VersioningProject;

namespace ZalriLio.Versioning.Core.VersioningProjectMigrations
{
    internal interface IInternalSchemaSetupInfoFactory
    {
        InternalSchemaSetupInfo Create(
            IDatabaseConnectionStrategy connectionStrategy,
            DatabaseProjectSettings settings,
            bool autoCreateDatabase
            );
    }
}
