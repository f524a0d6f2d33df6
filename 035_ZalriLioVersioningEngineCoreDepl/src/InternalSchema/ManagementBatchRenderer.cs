/*
 * Builds the SQL batches that prepare the internal versioning tables. Both methods start with the
 * database check rendered from the same template group. RenderManagementBatches adds migration-log
 * setup only when requested. For the snapshot table it always adds exactly one of setup or
 * truncation. RenderDatabaseCheckAndSchemaSnapshotTruncation is the short path that emits only the
 * check followed by the truncation.
 */
using Antlr4.StringTemplate;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.ScriptTemplate;
using ZalriLio.Versioning.Engine.Api.DatabaseInteraction;
using ZalriLio.Versioning.Engine.Api.VersioningProject;

namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.InternalSchema
{
    internal sealed class ManagementBatchRenderer : IManagementBatchRenderer
    {
        private readonly IDatabaseCheckRenderer _databaseCheckRenderer;
        private readonly IInternalTablesSetupGenerator _internalTablesSetupGenerator;

        public ManagementBatchRenderer(IDatabaseCheckRenderer databaseCheckRenderer, IInternalTablesSetupGenerator internalTablesSetupGenerator)
        {
            _databaseCheckRenderer = databaseCheckRenderer;
            _internalTablesSetupGenerator = internalTablesSetupGenerator;
        }

        public string RenderManagementBatches(TemplateGroup templateGroup, InternalSchemaSetupInfo internalSchemaSetupInfo, DatabaseProjectSettings settings)
        {
            var renderedManagementBatches = new System.Text.StringBuilder();
            // The database check is appended first so that it precedes every table statement in
            // the returned text.
            renderedManagementBatches.Append(_databaseCheckRenderer.RenderDatabaseCheck(templateGroup));
            var internalSchemaInfo = internalSchemaSetupInfo.InternalSchemaInfo;
            // Migration-log setup is the only generator call here that receives the project
            // settings.
            if (internalSchemaSetupInfo.CreateMigrationLogTable)
            {
                renderedManagementBatches.Append(_internalTablesSetupGenerator.GenerateMigrationLogSetupSql(templateGroup, internalSchemaInfo, settings));
            }
            // When the snapshot table is not being created, its contents are truncated instead.
            // For example, both flags false gives check plus truncate, and both flags true gives
            // check, then log setup, then snapshot setup.
            if (internalSchemaSetupInfo.CreateSnapshotTable)
            {
                renderedManagementBatches.Append(_internalTablesSetupGenerator.GenerateSchemaSnapshotSetupSql(templateGroup, internalSchemaInfo));
            }
            else
            {
                renderedManagementBatches.Append(_internalTablesSetupGenerator.GenerateSchemaSnapshotTruncateSql(templateGroup, internalSchemaInfo));
            }
            return renderedManagementBatches.ToString();
        }

        /// <summary>
        /// This produces the same text as RenderManagementBatches with both creation flags false,
        /// but it takes the InternalSchemaInfo directly and needs no settings.
        /// </summary>
        public string RenderDatabaseCheckAndSchemaSnapshotTruncation(TemplateGroup templateGroup, InternalSchemaInfo internalSchemaInfo)
        {
            var dbCheck = _databaseCheckRenderer.RenderDatabaseCheck(templateGroup);
            var truncateSql = _internalTablesSetupGenerator.GenerateSchemaSnapshotTruncateSql(templateGroup, internalSchemaInfo);
            return dbCheck + truncateSql;
        }
    }
}
