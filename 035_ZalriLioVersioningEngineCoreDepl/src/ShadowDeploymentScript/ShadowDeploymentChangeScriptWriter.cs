/*
 * Assembles the upgrade part of a shadow deployment script as an ordered list of transactional
 * contents and hands them to the transactional content writer, which writes to the caller's
 * writer. The first entry combines internal schema management batches with the baseline that marks
 * migrations and programmable objects as deployed. Migrations to deploy follow, then programmable
 * objects to deploy. Each entry pairs a rendering delegate with a transaction handling mode, so
 * rendering happens only when the content writer invokes the delegate.
 */
using System.IO;
using System.Linq;
using Antlr4.StringTemplate;
using ZalriLio.Versioning.Engine.Api.DatabaseInteraction;
using ZalriLio.Versioning.Engine.Api.VersioningProject;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.ChangeScripts;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.InternalSchema;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.InternalScripts;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.PatchScript;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.ScriptTemplate;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.ShadowDeploymentScript
{
    /// <summary>Writes the change scripts portion of the deployment script, that is SQL that upgrades the database.</summary>
    [SuppressMessage("ReSharper", "ClassNeverInstantiated.Global", Justification = "Instantiated implicitly by Autofac.")]
    internal sealed class ShadowDeploymentChangeScriptWriter : IShadowDeploymentChangeScriptWriter
    {
        private readonly ITransactionalContentWriter _transactionalContentWriter;
        private readonly IManagementBatchRenderer _managementBatchRenderer;
        private readonly IBaselineRenderer _baselineRenderer;
        private readonly IMigrationRenderer _migrationRenderer;
        private readonly IProgrammableObjectRenderer _programmableObjectRenderer;
       

        public ShadowDeploymentChangeScriptWriter(
            ITransactionalContentWriter transactionalContentWriter,
            IManagementBatchRenderer managementBatchRenderer,
            IBaselineRenderer baselineRenderer,
            IMigrationRenderer migrationRenderer,
            IProgrammableObjectRenderer programmableObjectRenderer)
        {
            _transactionalContentWriter = transactionalContentWriter;
            _managementBatchRenderer = managementBatchRenderer;
            _baselineRenderer = baselineRenderer;
            _migrationRenderer = migrationRenderer;
            _programmableObjectRenderer = programmableObjectRenderer;
        }

        public void GenerateBatchesAndWriteToStream(
            TextWriter textWriter,
            TemplateGroup templateGroup,
            PatchScriptGenerationInfo<InternalScriptPreambleInfo> scriptGenerationInfo)
        {
            var changeScripts = scriptGenerationInfo.ChangeScripts;
            var internalSchemaInfo = scriptGenerationInfo.InternalSchemaSetupInfo.InternalSchemaInfo;

            // The schema setup and baseline entry is always first in the list, ahead of every
            // migration, and uses TransactionHandlingMode.Auto rather than a mode taken from
            // script metadata.
            var transactionalContents = new List<TransactionalContent>
            {
                new TransactionalContent(() => RenderSchemaSetupAndBaseline(templateGroup, scriptGenerationInfo), TransactionHandlingMode.Auto)
            };

            // Each migration becomes its own entry carrying the transaction handling mode from its
            // own metadata, in the order MigrationsToDeploy yields them; the lambda captures that
            // migration, so nothing is rendered until the delegate runs.
            var migrationContents = changeScripts.MigrationsToDeploy
                .Select(x => new TransactionalContent(() => _migrationRenderer.RenderMigration(templateGroup, internalSchemaInfo, x), x.Metadata.TransactionHandlingMode));
            transactionalContents.AddRange(migrationContents);

            // Programmable objects follow all migrations, each as its own entry with its metadata
            // mode; AddRange enumerates the query once, creating the entries without rendering
            // them.
            var programmableObjectContents = changeScripts.ProgrammableObjectsToDeploy
                .Select(x => new TransactionalContent(() => _programmableObjectRenderer.RenderProgrammableObject(templateGroup, internalSchemaInfo, x), x.Metadata.TransactionHandlingMode));
            transactionalContents.AddRange(programmableObjectContents);

            // The content writer receives the whole list at once, so reordering the list above
            // changes the order of sections in the written script.
            _transactionalContentWriter.WriteBatchesInSeparateTransactions(textWriter, templateGroup, transactionalContents);
        }

        private string RenderSchemaSetupAndBaseline(
            TemplateGroup templateGroup,
            PatchScriptGenerationInfo<InternalScriptPreambleInfo> scriptGenerationInfo)
        {
            var internalSchemaSetupInfo = scriptGenerationInfo.InternalSchemaSetupInfo;
            var settings = scriptGenerationInfo.Settings;
            // Management batches are rendered before the baseline and the two strings are
            // concatenated directly, so any separator between them must come from the rendered
            // text itself.
            var managementBatches = _managementBatchRenderer.RenderManagementBatches(templateGroup, internalSchemaSetupInfo, settings);
            var baseline = _baselineRenderer.Render(
                templateGroup,
                internalSchemaSetupInfo.InternalSchemaInfo,
                scriptGenerationInfo.ChangeScripts.MigrationsToMarkAsDeployed,
                scriptGenerationInfo.ChangeScripts.ProgrammableObjectsToMarkAsDeployed);

            return managementBatches + baseline;
        }
    }
}
