using System;
using ZalriLio.Versioning.Engine.Api.DatabaseInteraction;
using ZalriLio.Versioning.Engine.Api.VersioningProject;

namespace ZalriLio.Versioning.Engine.Core.DatabaseInteraction.InternalSchema
{
    /// <summary>
    /// The objects go into the project's migration log schema, or into the default schema when the
    /// setting is blank.
    /// </summary>
    internal sealed class InternalSchemaInfoRetriever : IInternalSchemaInfoRetriever
    {
        public InternalSchemaInfo GetInternalSchemaInfo(DatabaseProjectSettings settings)
        {
            var schemaName = string.IsNullOrWhiteSpace(settings.MigrationLogSchemaName)
                ? DatabaseProjectSettings.DefaultMigrationLogSchemaName
                : settings.MigrationLogSchemaName;
            var defaultSchema = string.Equals(schemaName, DatabaseProjectSettings.DefaultMigrationLogSchemaName, StringComparison.OrdinalIgnoreCase);

            return new InternalSchemaInfo(new MigrationLogInfo(), new MigrationViewInfo(), new SchemaSnapshotInfo(), schemaName, defaultSchema);
        }
    }
}
