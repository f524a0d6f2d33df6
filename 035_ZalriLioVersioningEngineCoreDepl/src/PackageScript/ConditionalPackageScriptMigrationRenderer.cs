/*
 * Renders one deploy-once migration as package-script text by filling the
 * "ConditionalMigrationBatches" template. RenderMigration gets the template from the injected
 * library, binds the schema info, the numeric not-deployed status and a migration model, and
 * renders the result. ConvertToModel builds that model from the parsed batches and the migration's
 * name, id, checksum, version and condition.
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
    internal sealed class ConditionalPackageScriptMigrationRenderer : IPackageScriptMigrationRenderer<DeployOnceMigration>
    {
        /// <summary>
        /// These strings must match the attribute names the template reads; a mismatch leaves the
        /// template without that value.
        /// </summary>
        private const string MigrationLogAttribute = "migrationLog";
        private const string MigrationViewAttribute = "migrationView";
        private const string SchemaNameAttribute = "schemaName";
        private const string DeployedStatusAttribute = "deployedStatus";
        private const string MigrationAttribute = "migration";

        private readonly ITemplateLibrary _templateLibrary;

        public ConditionalPackageScriptMigrationRenderer(ITemplateLibrary templateLibrary)
        {
            _templateLibrary = templateLibrary;
        }

        /// <summary>
        /// This value is fixed for this renderer; the NoExec renderers return the single SET NOEXEC
        /// strategy instead.
        /// </summary>
        public PackageScriptBatchExecutionStrategy ExecutionStrategy => PackageScriptBatchExecutionStrategy.WrapInExecuteConditionally;

        public string RenderMigration(TemplateGroup templateGroup, InternalSchemaInfo internalSchemaInfo,
            ParsedMigration<DeployOnceMigration> parsedScript)
        {
            // The status is cast to int so the template receives the enum's number rather than its
            // name.
            return _templateLibrary.GetTemplate(templateGroup, "ConditionalMigrationBatches")
                .Add(MigrationLogAttribute, internalSchemaInfo.MigrationLogInfo)
                .Add(MigrationViewAttribute, internalSchemaInfo.MigrationViewInfo)
                .Add(SchemaNameAttribute, internalSchemaInfo.SchemaName)
                .Add(DeployedStatusAttribute, (int)DeployedStatus.NotDeployed)
                .Add(MigrationAttribute, ConvertToModel(parsedScript))
                .Render();
        }

        private static PackageScriptMigrationModel ConvertToModel(ParsedMigration<DeployOnceMigration> parsedMigration)
        {
            // The projection is deferred, so each batch is converted when the sequence is
            // enumerated. Predicate-set-and-use batches are only trimmed and flagged true. Every
            // other batch type has its quotes doubled and is flagged false, and its whitespace is
            // kept.
            IEnumerable<BatchModel> batches = parsedMigration.ParsedBatches.Select(x => x.BatchType == BatchType.PredicateSetAndUseStatementsOnly
                ? new BatchModel(x.Contents.Trim(), true)
                : new BatchModel(EscapeExecutableContent(x.Contents), false));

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
        /// Doubles each single quote, so it's becomes it''s. This is the SQL form for a quote
        /// inside a single-quoted literal. No other character is altered.
        /// </summary>
        private static string EscapeExecutableContent(string arg)
        {
            var argWithSingleQuotesEscaped = arg.Replace("'", "''");
            return argWithSingleQuotesEscaped;
        }
    }
}
