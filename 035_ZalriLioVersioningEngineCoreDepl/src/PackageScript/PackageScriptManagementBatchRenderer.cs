/*
 * Renders the SQL for the management batch that opens a package script's body: a database check
 * template, the setup SQL for the internal tracking tables, and a baseline check. The baseline
 * check receives the deploy-once and deploy-changes migrations flagged as baseline, turned into
 * template models, along with the migration log and schema snapshot details, the schema name and
 * the numeric deployed status. The three pieces are joined in that order into one string.
 */
using System.Linq;
using System.Text;
using Antlr4.StringTemplate;
using ZalriLio.Versioning.Engine.Api.DatabaseInteraction;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.InternalSchema;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.ScriptTemplate;

namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.PackageScript
{
    internal sealed class PackageScriptManagementBatchRenderer : IPackageScriptManagementBatchRenderer
    {
        /// <summary>
        /// These names must match the attribute names used by the BaselineCheck template, or the
        /// values will not reach the rendered SQL.
        /// </summary>
        private const string BaselineMigrationsAttribute = "baselineMigrations";
        private const string BaselineProgrammableObjectsAttribute = "baselineProgrammableObjects";
        private const string MigrationLogAttribute = "migrationLog";
        private const string SchemaSnapshotAttribute = "schemaSnapshot";
        private const string SchemaNameAttribute = "schemaName";
        private const string DeployedStatusAttribute = "deployedStatus";

        private readonly ITemplateLibrary _templateLibrary;
        private readonly IInternalTablesSetupGenerator _internalTablesSetupGenerator;

        public PackageScriptManagementBatchRenderer(ITemplateLibrary templateLibrary, IInternalTablesSetupGenerator internalTablesSetupGenerator)
        {
            _templateLibrary = templateLibrary;
            _internalTablesSetupGenerator = internalTablesSetupGenerator;
        }

        public string RenderManagementBatches(TemplateGroup templateGroup, PackageScriptGenerationInfo packageScriptGenerationInfo)
        {
            var internalSchemaInfo = packageScriptGenerationInfo.InternalSchemaInfo;
            var settings = packageScriptGenerationInfo.Settings;
            var script = new StringBuilder();

            // The database check comes first, so it runs before the tracking tables are created or
            // queried.
            script.Append(_templateLibrary.GetTemplate(templateGroup, "DatabaseCheck").Render());
            script.Append(_internalTablesSetupGenerator.GenerateInternalTablesSetupSql(templateGroup, internalSchemaInfo, settings));
            script.Append(RenderBaselineCheck(templateGroup, packageScriptGenerationInfo));

            return script.ToString();
        }

        private string RenderBaselineCheck(TemplateGroup templateGroup, PackageScriptGenerationInfo packageScriptGenerationInfo)
        {
            var internalSchemaInfo = packageScriptGenerationInfo.InternalSchemaInfo;
            // Only migrations with Baseline set are kept. If there are none, an empty list is
            // passed and the template still renders.
            var baselineMigrations = packageScriptGenerationInfo.ParsedScripts.DeployOnceMigrations
                .Select(parsedMigration => parsedMigration.Migration)
                .Where(x => x.Baseline)
                .Select(x => PackageScriptMigrationModel.CreateBuilder()
                    .SetDisplayName(x.DisplayName)
                    .SetId(x.Metadata.Id)
                    .SetChecksum(x.Contents.Checksum)
                    .SetVersion(x.Version)
                    .Build())
                .ToList();

            // Deploy-changes baselines are built the same way but carry no version.
            var baselineProgrammableObjects = packageScriptGenerationInfo.ParsedScripts.DeployChangesMigrations
                .Select(parsedMigration => parsedMigration.Migration)
                .Where(x => x.Baseline)
                .Select(x => PackageScriptProgrammableObjectModel.CreateBuilder()
                    .SetDisplayName(x.DisplayName)
                    .SetId(x.Metadata.Id)
                    .SetChecksum(x.Contents.Checksum)
                    .Build())
                .ToList();

            return _templateLibrary.GetTemplate(templateGroup, "BaselineCheck")
                .Add(BaselineMigrationsAttribute, baselineMigrations)
                .Add(BaselineProgrammableObjectsAttribute, baselineProgrammableObjects)
                .Add(MigrationLogAttribute, internalSchemaInfo.MigrationLogInfo)
                .Add(SchemaSnapshotAttribute, internalSchemaInfo.SchemaSnapshotInfo)
                .Add(SchemaNameAttribute, internalSchemaInfo.SchemaName)
                .Add(DeployedStatusAttribute, (int)DeployedStatus.Deployed)
                .Render();
        }
    }
}
