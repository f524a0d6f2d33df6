/*
 * Builds the ordered list of content units that make up the body of a package script and passes it
 * to the transactional content writer. Each unit holds a delegate that renders one piece of SQL,
 * paired with the transaction handling mode for that piece, so no SQL is rendered in this class.
 * One renderer for deploy-once migrations and one for deploy-changes migrations are chosen from
 * the project settings on each call. The output order is the management batch, then deploy-once
 * migrations in parsed order, then deploy-changes migrations in parsed order.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Antlr4.StringTemplate;
using ZalriLio.Versioning.Engine.Api.DatabaseInteraction;
using ZalriLio.Versioning.Engine.Api.Validation;
using ZalriLio.Versioning.Engine.Api.VersioningProject;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.ScriptTemplate;

namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.PackageScript
{
    internal sealed class PackageScriptBatchWriter : IPackageScriptBatchWriter
    {
        private readonly ITransactionalContentWriter _transactionalContentWriter;
        private readonly IPackageScriptManagementBatchRenderer _packageScriptManagementBatchRenderer;
        private readonly IPackageScriptMigrationRendererFactory<DeployOnceMigration> _migrationRendererFactory;
        private readonly IPackageScriptMigrationRendererFactory<DeployChangesMigration> _programmableObjectRendererFactory;


        public PackageScriptBatchWriter(ITransactionalContentWriter transactionalContentWriter, IPackageScriptManagementBatchRenderer packageScriptManagementBatchRenderer, 
            IPackageScriptMigrationRendererFactory<DeployOnceMigration> migrationRendererFactory, IPackageScriptMigrationRendererFactory<DeployChangesMigration> programmableObjectRendererFactory)
        {
            _transactionalContentWriter = transactionalContentWriter;
            _packageScriptManagementBatchRenderer = packageScriptManagementBatchRenderer;
            _migrationRendererFactory = migrationRendererFactory;
            _programmableObjectRendererFactory = programmableObjectRendererFactory;
        }

        public void GenerateBatchesAndWriteToStream(TextWriter textWriter, TemplateGroup templateGroup, PackageScriptGenerationInfo packageScriptGenerationInfo)
        {
            var internalSchemaInfo = packageScriptGenerationInfo.InternalSchemaInfo;
            var parsedScripts = packageScriptGenerationInfo.ParsedScripts;
            var settings = packageScriptGenerationInfo.Settings;
            var migrations = parsedScripts.DeployOnceMigrations;
            var programmableObjects = parsedScripts.DeployChangesMigrations;


            // The renderers are resolved once, so every migration of a kind uses the same
            // execution strategy. An unsupported strategy string in the settings throws here,
            // before anything is written.
            var migrationRenderer = _migrationRendererFactory.GetMigrationRenderer(settings);
            var programmableObjectRenderer = _programmableObjectRendererFactory.GetMigrationRenderer(settings);
            // The management batch always comes first and runs outside a transaction (Custom), so the
            // database check and tracking-table setup happen before any migration content.
            var transactionalContent = new List<TransactionalContent>
            {
                new TransactionalContent(() =>
                    _packageScriptManagementBatchRenderer.RenderManagementBatches(templateGroup, packageScriptGenerationInfo),
                    TransactionHandlingMode.Custom)
            };

            // batch up all migration scripts and programmable objects
            IEnumerable<TransactionalContent> migrationsContent =
                migrations.Select(x =>
                    new TransactionalContent(
                    () => migrationRenderer.RenderMigration(templateGroup, internalSchemaInfo, x),
                    x.Migration.Metadata.TransactionHandlingMode));

            // AddRange enumerates the lazy Select at once and creates one TransactionalContent per
            // migration, but the lambdas that capture each migration are not invoked here.
            transactionalContent.AddRange(migrationsContent);

            IEnumerable<TransactionalContent> programmableObjectsContent = programmableObjects.Select(x =>
                new TransactionalContent(() => programmableObjectRenderer.RenderMigration(templateGroup, internalSchemaInfo, x),
                    x.Migration.Metadata.TransactionHandlingMode));
            // Deploy-changes migrations are appended after all deploy-once migrations, so they
            // always follow them in the written script.
            transactionalContent.AddRange(programmableObjectsContent);

            // Rendering of each unit, and its wrapping according to its handling mode, is left to
            // the writer.
            _transactionalContentWriter.WriteTransactionalBatches(textWriter, templateGroup, transactionalContent);
        }
    }
}
