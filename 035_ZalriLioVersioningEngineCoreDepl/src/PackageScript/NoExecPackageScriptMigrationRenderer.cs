/*
 * Renders one deploy-once migration as package-script text through the "NoExecMigrationBatches"
 * template, for the single SET NOEXEC execution strategy. RenderMigration binds the schema info,
 * the numeric not-deployed status and a migration model, then renders. ConvertToModel differs from
 * the conditional renderer in its batch test. Only batches of the executable type are
 * quote-escaped, and every other type is trimmed and flagged true.
 */
using System.Collections.Generic;
using System.Linq;
using Antlr4.StringTemplate;
using ZalriLio.Versioning.Engine.Api.DatabaseInteraction;
using ZalriLio.Versioning.Engine.Api.Validation;
using ZalriLio.Versioning.Engine.Api.VersioningProject;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.ScriptTemplate;

namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.PackageScript
{
    internal sealed class NoExecPackageScriptMigrationRenderer : IPackageScriptMigrationRenderer<DeployOnceMigration>
    {
        private const string MigrationLogAttribute = "migrationLog";
        private const string MigrationViewAttribute = "migrationView";
        private const string SchemaNameAttribute = "schemaName";
        private const string DeployedStatusAttribute = "deployedStatus";
        /// <summary>
        /// The migration model is bound under this name for the template to read.
        /// </summary>
        private const string MigrationAttribute = "migration";

        private readonly ITemplateLibrary _templateLibrary;

        public NoExecPackageScriptMigrationRenderer(ITemplateLibrary templateLibrary)
        {
            _templateLibrary = templateLibrary;
        }

        /// <summary>
        /// This strategy is fixed; it selects the single SET NOEXEC wrapping rather than
        /// conditional execution.
        /// </summary>
        public PackageScriptBatchExecutionStrategy ExecutionStrategy => PackageScriptBatchExecutionStrategy.WrapInExecuteWithSingleSetNoExec;

        public string RenderMigration(TemplateGroup templateGroup, InternalSchemaInfo internalSchemaInfo, ParsedMigration<DeployOnceMigration> parsedScript)
        {
            // DeployedStatus.NotDeployed is passed as an int so the template emits its numeric
            // value.
            return _templateLibrary.GetTemplate(templateGroup, "NoExecMigrationBatches")
                .Add(MigrationLogAttribute, internalSchemaInfo.MigrationLogInfo)
                .Add(MigrationViewAttribute, internalSchemaInfo.MigrationViewInfo)
                .Add(SchemaNameAttribute, internalSchemaInfo.SchemaName)
                .Add(DeployedStatusAttribute, (int)DeployedStatus.NotDeployed)
                .Add(MigrationAttribute, ConvertToModel(parsedScript))
                .Render();
        }

        private static PackageScriptMigrationModel ConvertToModel(ParsedMigration<DeployOnceMigration> parsedMigration)
        {
            // The test is the inverse of the conditional renderer's. Executable batches are
            // escaped and flagged false, and any other type, predicate-set-and-use included, is
            // trimmed and flagged true. The projection runs lazily on enumeration.
            IEnumerable<BatchModel> batches = parsedMigration.ParsedBatches.Select(x => x.BatchType == BatchType.Executable
                ? new BatchModel(EscapeExecutableContent(x.Contents), false)
                : new BatchModel(x.Contents.Trim(), true));

            // The model carries version as well as display name, id, checksum and condition.
            return PackageScriptMigrationModel.CreateBuilder()
                .SetDisplayName(parsedMigration.Migration.DisplayName)
                .SetId(parsedMigration.Migration.Metadata.Id)
                .SetChecksum(parsedMigration.Migration.Contents.Checksum)
                .SetVersion(parsedMigration.Migration.Version)
                .SetCondition(parsedMigration.Migration.Metadata.Condition)
                .SetBatches(batches)
                .Build();
        }

        /// <summary>
        /// Doubles single quotes, so x='1' becomes x=''1''. Only executable batches reach this
        /// method.
        /// </summary>
        private static string EscapeExecutableContent(string arg)
        {
            var argWithSingleQuotesEscaped = arg.Replace("'", "''");
            return argWithSingleQuotesEscaped;
        }
    }
}
