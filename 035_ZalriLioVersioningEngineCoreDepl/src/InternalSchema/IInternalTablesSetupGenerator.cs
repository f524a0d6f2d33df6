/*
 * Declares the generators for setting up and clearing the internal tables as SQL text. Each method
 * takes the template group and internal schema info.
 */
using Antlr4.StringTemplate;
using ZalriLio.Versioning.Engine.Api.DatabaseInteraction;
using ZalriLio.Versioning.Engine.Api.VersioningProject;

namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.InternalSchema
{
    internal interface IInternalTablesSetupGenerator
    {
        string GenerateInternalTablesSetupSql(TemplateGroup templateGroup, InternalSchemaInfo internalSchemaInfo, DatabaseProjectSettings settings);

        /// <summary>
        /// Only the full setup and the migration log setup need project settings. The schema
        /// snapshot setup and truncate methods work from the schema info alone.
        /// </summary>
        string GenerateMigrationLogSetupSql(TemplateGroup templateGroup, InternalSchemaInfo internalSchemaInfo, DatabaseProjectSettings settings);

        string GenerateSchemaSnapshotSetupSql(TemplateGroup templateGroup, InternalSchemaInfo internalSchemaInfo);

        string GenerateSchemaSnapshotTruncateSql(TemplateGroup templateGroup, InternalSchemaInfo internalSchemaInfo);
    }
}
