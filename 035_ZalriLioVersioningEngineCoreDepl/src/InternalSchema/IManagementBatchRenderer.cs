using Antlr4.StringTemplate;
using ZalriLio.Versioning.Engine.Api.DatabaseInteraction;
using ZalriLio.Versioning.Engine.Api.VersioningProject;

namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.InternalSchema
{
    /// <summary>
    /// Declares rendering of management batches from the internal schema setup info and project
    /// settings.
    /// </summary>
    internal interface IManagementBatchRenderer
    {
        string RenderManagementBatches(TemplateGroup templateGroup, InternalSchemaSetupInfo internalSchemaSetupInfo, DatabaseProjectSettings settings);
        /// <summary>
        /// This renders the database check and the schema snapshot truncation as one string, from
        /// the plain internal schema info.
        /// </summary>
        string RenderDatabaseCheckAndSchemaSnapshotTruncation(TemplateGroup templateGroup, InternalSchemaInfo internalSchemaInfo);
    }
}
