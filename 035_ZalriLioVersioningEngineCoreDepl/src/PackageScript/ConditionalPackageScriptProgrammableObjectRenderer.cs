/*
 * Renders one deploy-changes (programmable object) migration as package-script text through the
 * "ConditionalProgrammableObjectBatches" template. RenderMigration binds the schema info, the
 * numeric not-deployed status and a programmable-object model, then renders the template.
 * ConvertToModel builds that model from the parsed batches and the migration's name, id, checksum
 * and condition. Unlike the deploy-once migration renderers, it sets no version.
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
    internal sealed class ConditionalPackageScriptProgrammableObjectRenderer : IPackageScriptMigrationRenderer<DeployChangesMigration>
    {
        private const string MigrationLogAttribute = "migrationLog";
        private const string MigrationViewAttribute = "migrationView";
        private const string SchemaNameAttribute = "schemaName";
        private const string DeployedStatusAttribute = "deployedStatus";
        /// <summary>
        /// The model is bound under this name, so the template must refer to programmableObject
        /// rather than migration.
        /// </summary>
        private const string ProgrammableObjectAttribute = "programmableObject";

        private readonly ITemplateLibrary _templateLibrary;

        public ConditionalPackageScriptProgrammableObjectRenderer(ITemplateLibrary templateLibrary)
        {
            _templateLibrary = templateLibrary;
        }

        /// <summary>
        /// This strategy is the same one the conditional deploy-once renderer reports.
        /// </summary>
        public PackageScriptBatchExecutionStrategy ExecutionStrategy => PackageScriptBatchExecutionStrategy.WrapInExecuteConditionally;

        public string RenderMigration(TemplateGroup templateGroup, InternalSchemaInfo internalSchemaInfo,
            ParsedMigration<DeployChangesMigration> parsedScript)
        {
            // The attributes are added in a fluent chain on the template returned by the library,
            // and Render produces the final string.
            return _templateLibrary.GetTemplate(templateGroup, "ConditionalProgrammableObjectBatches")
                .Add(MigrationLogAttribute, internalSchemaInfo.MigrationLogInfo)
                .Add(MigrationViewAttribute, internalSchemaInfo.MigrationViewInfo)
                .Add(SchemaNameAttribute, internalSchemaInfo.SchemaName)
                .Add(DeployedStatusAttribute, (int)DeployedStatus.NotDeployed)
                .Add(ProgrammableObjectAttribute, ConvertToModel(parsedScript))
                .Render();
        }

        private static PackageScriptProgrammableObjectModel ConvertToModel(ParsedMigration<DeployChangesMigration> parsedProgrammableObject)
        {
            // The choice is keyed on predicate-set-and-use batches. Those are trimmed and flagged
            // true, while all other types are quote-escaped and flagged false. The LINQ Select is
            // deferred until enumeration.
            IEnumerable<BatchModel> batches = parsedProgrammableObject.ParsedBatches.Select(x => x.BatchType == BatchType.PredicateSetAndUseStatementsOnly
                ? new BatchModel(x.Contents.Trim(), true)
                : new BatchModel(EscapeExecutableContent(x.Contents), false));

            // No SetVersion call is made here, because deploy-changes objects are identified by id
            // and checksum in this model.
            return PackageScriptProgrammableObjectModel.CreateBuilder()
                .SetDisplayName(parsedProgrammableObject.Migration.DisplayName)
                .SetId(parsedProgrammableObject.Migration.Metadata.Id)
                .SetChecksum(parsedProgrammableObject.Migration.Contents.Checksum)
                .SetCondition(parsedProgrammableObject.Migration.Metadata.Condition)
                .SetBatches(batches)
                .Build();
        }

        /// <summary>
        /// Replaces ' with '', so a'b becomes a''b. The batch can then sit inside a single-quoted
        /// SQL literal.
        /// </summary>
        private static string EscapeExecutableContent(string arg)
        {
            var argWithSingleQuotesEscaped = arg.Replace("'", "''");
            return argWithSingleQuotesEscaped;
        }
    }
}
