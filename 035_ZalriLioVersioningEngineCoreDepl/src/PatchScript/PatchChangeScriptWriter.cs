/*
 * Builds the ordered list of sections that form the body of a patch script and passes it to the
 * transactional content writer. The first section joins the management batches and the baseline
 * for scripts only marked as deployed, and it is always in Auto mode. After it come one section
 * per migration to deploy, then one per programmable object, each with the transaction mode from
 * its own metadata. Each section holds a delegate, so no text is rendered while the list is built.
 * Rendering happens only when the writer asks for each section's content, in list order.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Antlr4.StringTemplate;
using ZalriLio.Versioning.Engine.Api.VersioningProject;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.ChangeScripts;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.InternalSchema;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.ScriptTemplate;

namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.PatchScript
{
    internal sealed class PatchChangeScriptWriter : IPatchChangeScriptWriter
    {
        private readonly ITransactionalContentWriter _transactionalContentWriter;
        private readonly IManagementBatchRenderer _managementBatchRenderer;
        private readonly IBaselineRenderer _baselineRenderer;
        private readonly IMigrationRenderer _migrationRenderer;
        private readonly IProgrammableObjectRenderer _programmableObjectRenderer;

        public PatchChangeScriptWriter(ITransactionalContentWriter transactionalContentWriter, IManagementBatchRenderer managementBatchRenderer, IBaselineRenderer baselineRenderer, IMigrationRenderer migrationRenderer, IProgrammableObjectRenderer programmableObjectRenderer)
        {
            _transactionalContentWriter = transactionalContentWriter;
            _managementBatchRenderer = managementBatchRenderer;
            _baselineRenderer = baselineRenderer;
            _migrationRenderer = migrationRenderer;
            _programmableObjectRenderer = programmableObjectRenderer;
        }

        public void GenerateBatchesAndWriteToStream(TextWriter textWriter, TemplateGroup templateGroup, PatchScriptGenerationInfo<PatchScriptPreambleInfo> scriptGenerationInfo)
        {
            var internalSchemaInfo = scriptGenerationInfo.InternalSchemaSetupInfo.InternalSchemaInfo;
            var patchChangeScripts = scriptGenerationInfo.ChangeScripts;
            var migrations = patchChangeScripts.MigrationsToDeploy;
            var programmableObjects = patchChangeScripts.ProgrammableObjectsToDeploy;

            // The first section is always Auto and the writer starts with no transaction open, so
            // the script always opens a transaction before the management batches and baseline.
            // That transaction stays open into any following Auto sections.
            var contentSections = new List<TransactionalContent>
            {
                new TransactionalContent(() => RenderSchemaSetupAndBaseline(templateGroup, scriptGenerationInfo), TransactionHandlingMode.Auto)
            };
            // Select is lazy, but AddRange enumerates it at once, so section objects exist before
            // writing while their lambdas stay unrun. Migrations are added before programmable
            // objects, and swapping the two AddRange calls would change the order the script runs
            // them in.
            var migrationSections = migrations.Select(x => new TransactionalContent(() => _migrationRenderer.RenderMigration(templateGroup, internalSchemaInfo, x), x.Metadata.TransactionHandlingMode));
            contentSections.AddRange(migrationSections);
            var programmableObjectSections = programmableObjects.Select(x => new TransactionalContent(() => _programmableObjectRenderer.RenderProgrammableObject(templateGroup, internalSchemaInfo, x), x.Metadata.TransactionHandlingMode));
            contentSections.AddRange(programmableObjectSections);

            _transactionalContentWriter.WriteTransactionalBatches(textWriter, templateGroup, contentSections);
        }

        /// <summary>
        /// Joins both pieces into one string so they become a single section and share its
        /// transaction. Migrations and programmable objects that are only marked as deployed reach
        /// the baseline renderer here and get no section of their own.
        /// </summary>
        private string RenderSchemaSetupAndBaseline(TemplateGroup templateGroup, PatchScriptGenerationInfo<PatchScriptPreambleInfo> scriptGenerationInfo)
        {
            var internalSchemaSetupInfo = scriptGenerationInfo.InternalSchemaSetupInfo;
            var settings = scriptGenerationInfo.Settings;
            var migrationsToMarkAsDeployed = scriptGenerationInfo.ChangeScripts.MigrationsToMarkAsDeployed;
            var programmableObjectsToMarkAsDeployed = scriptGenerationInfo.ChangeScripts.ProgrammableObjectsToMarkAsDeployed;

            var managementBatchesScriptText = _managementBatchRenderer.RenderManagementBatches(templateGroup, internalSchemaSetupInfo, settings);
            var baseLineScriptText = _baselineRenderer.Render(templateGroup, internalSchemaSetupInfo.InternalSchemaInfo, migrationsToMarkAsDeployed, programmableObjectsToMarkAsDeployed);

            // Plain concatenation with no separator. Any batch break between the two parts must
            // already be in the rendered text.
            return managementBatchesScriptText + baseLineScriptText;
        }
    }
}
