/*
 * Renders one deploy-changes (programmable object) migration through the
 * "NoExecProgrammableObjectBatches" template, for the single SET NOEXEC strategy. RenderMigration
 * binds the schema info, the numeric not-deployed status and a programmable-object model, then
 * renders. ConvertToModel quote-escapes only executable batches and trims and flags all others. It
 * builds the model without a version.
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
    internal sealed class NoExecPackageScriptProgrammableObjectRenderer : IPackageScriptMigrationRenderer<DeployChangesMigration>
    {
        private const string MigrationLogAttribute = "migrationLog";
        private const string MigrationViewAttribute = "migrationView";
        private const string SchemaNameAttribute = "schemaName";
        private const string DeployedStatusAttribute = "deployedStatus";
        /// <summary>
        /// The template reads the model under programmableObject, not migration.
        /// </summary>
        private const string ProgrammableObjectAttribute = "programmableObject";

        private readonly ITemplateLibrary _templateLibrary;

        public NoExecPackageScriptProgrammableObjectRenderer(ITemplateLibrary templateLibrary)
        {
            _templateLibrary = templateLibrary;
        }

        /// <summary>
        /// This strategy is fixed and matches the NoExec deploy-once renderer.
        /// </summary>
        public PackageScriptBatchExecutionStrategy ExecutionStrategy => PackageScriptBatchExecutionStrategy.WrapInExecuteWithSingleSetNoExec;

        public string RenderMigration(TemplateGroup templateGroup, InternalSchemaInfo internalSchemaInfo, ParsedMigration<DeployChangesMigration> parsedScript)
        {
            // The template name ties this renderer to the NoExec programmable-object template in
            // the group.
            return _templateLibrary.GetTemplate(templateGroup, "NoExecProgrammableObjectBatches")
                .Add(MigrationLogAttribute, internalSchemaInfo.MigrationLogInfo)
                .Add(MigrationViewAttribute, internalSchemaInfo.MigrationViewInfo)
                .Add(SchemaNameAttribute, internalSchemaInfo.SchemaName)
                .Add(DeployedStatusAttribute, (int)DeployedStatus.NotDeployed)
                .Add(ProgrammableObjectAttribute, ConvertToModel(parsedScript))
                .Render();
        }

        private static PackageScriptProgrammableObjectModel ConvertToModel(ParsedMigration<DeployChangesMigration> parsedProgrammableObject)
        {
            // Executable batches have their quotes doubled and are flagged false. Every other
            // batch type is trimmed and flagged true. The Select is evaluated lazily when
            // enumerated.
            IEnumerable<BatchModel> batches = parsedProgrammableObject.ParsedBatches.Select(x => x.BatchType == BatchType.Executable
                ? new BatchModel(EscapeExecutableContent(x.Contents), false)
                : new BatchModel(x.Contents.Trim(), true));

            // SetVersion is not called, so the model holds only name, id, checksum, condition and
            // batches.
            return PackageScriptProgrammableObjectModel.CreateBuilder()
                .SetDisplayName(parsedProgrammableObject.Migration.DisplayName)
                .SetId(parsedProgrammableObject.Migration.Metadata.Id)
                .SetChecksum(parsedProgrammableObject.Migration.Contents.Checksum)
                .SetCondition(parsedProgrammableObject.Migration.Metadata.Condition)
                .SetBatches(batches)
                .Build();
        }

        /// <summary>
        /// Turns each ' into '', for example don't into don''t, so the text fits a single-quoted
        /// SQL literal.
        /// </summary>
        private static string EscapeExecutableContent(string arg)
        {
            var argWithSingleQuotesEscaped = arg.Replace("'", "''");
            return argWithSingleQuotesEscaped;
        }
    }
}
