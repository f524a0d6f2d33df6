/*
 * Writes a complete patch script to a TextWriter by calling eight section generators in a fixed
 * order. The order is preamble, pre-scripts, incremental migration header, optional database
 * creation, migration batches, success message, post-scripts and footer. WriteScript owns the
 * order, and each private step writes one section straight to the same writer. Some steps are
 * conditional: the header depends on migration lists, database creation on the auto-create flag,
 * and the success message on a non-null message. The writer is never flushed or closed here, so
 * the caller keeps ownership of it.
 */
using System.Linq;
using System.IO;
using Antlr4.StringTemplate;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.InternalSchema;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.ScriptTemplate;

namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.PatchScript
{
    internal sealed class PatchScriptWriter : IPatchScriptWriter
    {
        private readonly IFooterGenerator _footerGenerator;
        private readonly IPostScriptCombiner _postScriptCombiner;
        private readonly IIncrementalMigrationHeaderAppender _incrementalMigrationHeaderAppender;
        private readonly IPreScriptCombiner _preScriptCombiner;
        private readonly IPatchScriptPreambleGenerator _patchScriptPreambleGenerator;
        private readonly IPrintStatementGenerator _printStatementGenerator;
        private readonly IPatchChangeScriptWriter _patchChangeScriptWriter;
        private readonly IDatabaseCreationGenerator _databaseCreationGenerator;

        /// <summary>
        /// All eight collaborators are injected and stored without checks. Each section depends on
        /// its generator for its content.
        /// </summary>
        public PatchScriptWriter(IFooterGenerator footerGenerator, IPostScriptCombiner postScriptCombiner,
            IIncrementalMigrationHeaderAppender incrementalMigrationHeaderAppender,
            IPreScriptCombiner preScriptCombiner, IPatchScriptPreambleGenerator patchScriptPreambleGenerator,
            IPrintStatementGenerator printStatementGenerator, IPatchChangeScriptWriter patchChangeScriptWriter, IDatabaseCreationGenerator databaseCreationGenerator)
        {
            _footerGenerator = footerGenerator;
            _postScriptCombiner = postScriptCombiner;
            _incrementalMigrationHeaderAppender = incrementalMigrationHeaderAppender;
            _preScriptCombiner = preScriptCombiner;
            _patchScriptPreambleGenerator = patchScriptPreambleGenerator;
            _printStatementGenerator = printStatementGenerator;
            _patchChangeScriptWriter = patchChangeScriptWriter;
            _databaseCreationGenerator = databaseCreationGenerator;
        }

        /// <summary>
        /// The call sequence sets the layout of the output script. Moving a step changes where its
        /// text appears relative to the others, for example database creation before or after the
        /// header.
        /// </summary>
        public void WriteScript(
            TextWriter textWriter,
            TemplateGroup templateGroup,
            PatchScriptGenerationInfo<PatchScriptPreambleInfo> scriptGenerationInfo)
        {
            // The change scripts are pulled out once, because the pre-script, header and
            // post-script steps take only them, not the whole info object.
            var patchChangeScripts = scriptGenerationInfo.ChangeScripts;

            WriteScriptPreamble(textWriter, templateGroup, scriptGenerationInfo);
            WritePreScripts(textWriter, templateGroup, patchChangeScripts);
            WriteIncrementalMigrationHeader(textWriter, patchChangeScripts);
            OptionallyWriteDatabaseCreation(textWriter, templateGroup, scriptGenerationInfo);
            WriteMigrations(textWriter, templateGroup, scriptGenerationInfo);
            WriteSuccessMessage(textWriter, templateGroup, scriptGenerationInfo);
            WritePostScripts(textWriter, templateGroup, patchChangeScripts);
            WriteFooter(textWriter, templateGroup, scriptGenerationInfo);
        }

        /// <summary>
        /// This step passes the preamble info, the change scripts and the settings so the generator
        /// can compute counts and the package version.
        /// </summary>
        private void WriteScriptPreamble(
            TextWriter textWriter,
            TemplateGroup templateGroup,
            PatchScriptGenerationInfo<PatchScriptPreambleInfo> scriptGenerationInfo)
        {
            textWriter.Write(_patchScriptPreambleGenerator.GenerateScriptPreamble(
                templateGroup, scriptGenerationInfo.ScriptPreambleInfo, scriptGenerationInfo.ChangeScripts,
                scriptGenerationInfo.Settings));
        }

        /// <summary>
        /// The pre-script combiner receives the whole PreScripts collection and returns one block
        /// of text.
        /// </summary>
        private void WritePreScripts(TextWriter textWriter, TemplateGroup templateGroup,
            PatchChangeScripts patchChangeScripts)
        {
            textWriter.Write(_preScriptCombiner.CombinePreScripts(templateGroup, patchChangeScripts.PreScripts));
        }

        /// <summary>
        /// Only the deploy-once migration lists are checked. A patch with programmable objects
        /// alone gets no incremental header.
        /// </summary>
        private void WriteIncrementalMigrationHeader(TextWriter textWriter, PatchChangeScripts patchChangeScripts)
        {
            // Either list being non-empty is enough. Two migrations to mark as deployed with none
            // to deploy still write the header.
            if (patchChangeScripts.MigrationsToDeploy.Any() || patchChangeScripts.MigrationsToMarkAsDeployed.Any())
            {
                _incrementalMigrationHeaderAppender.WriteIncrementalMigrationHeader(textWriter);
            }
        }

        /// <summary>
        /// This step writes nothing unless the setup info's AutoCreateDatabase flag is true.
        /// </summary>
        private void OptionallyWriteDatabaseCreation(TextWriter textWriter, TemplateGroup templateGroup, PatchScriptGenerationInfo<PatchScriptPreambleInfo> scriptGenerationInfo)
        {
            if (scriptGenerationInfo.InternalSchemaSetupInfo.AutoCreateDatabase)
            {
                textWriter.Write(_databaseCreationGenerator.GenerateDatabaseCreation(templateGroup));
            }
        }

        /// <summary>
        /// This step delegates all migration and programmable-object batch output to the
        /// change-script writer, which writes to the stream itself.
        /// </summary>
        private void WriteMigrations(
            TextWriter textWriter,
            TemplateGroup templateGroup,
            PatchScriptGenerationInfo<PatchScriptPreambleInfo> scriptGenerationInfo)
        {
            _patchChangeScriptWriter.GenerateBatchesAndWriteToStream(textWriter, templateGroup, scriptGenerationInfo);
        }

        private void WriteSuccessMessage(
            TextWriter textWriter,
            TemplateGroup templateGroup,
            PatchScriptGenerationInfo<PatchScriptPreambleInfo> scriptGenerationInfo)
        {
            // A null message skips the print statement entirely, while an empty string would still
            // produce one.
            var successMessage = scriptGenerationInfo.ScriptMessages.Success;
            if (successMessage != null)
            {
                textWriter.Write(_printStatementGenerator.GeneratePrintStatement(templateGroup, successMessage));
            }
        }

        /// <summary>
        /// This step runs after the success message, so post-script output follows it in the
        /// script.
        /// </summary>
        private void WritePostScripts(
            TextWriter textWriter,
            TemplateGroup templateGroup,
            PatchChangeScripts patchChangeScripts)
        {
            textWriter.Write(_postScriptCombiner.CombinePostScripts(templateGroup, patchChangeScripts.PostScripts));
        }

        /// <summary>
        /// This step passes the IntegrateWithSqlMonitor flag to the footer generator, which chooses
        /// the footer content from it.
        /// </summary>
        private void WriteFooter(TextWriter textWriter, TemplateGroup templateGroup,
            PatchScriptGenerationInfo<PatchScriptPreambleInfo> scriptGenerationInfo)
        {
            textWriter.Write(_footerGenerator.GenerateFooter(templateGroup, scriptGenerationInfo.IntegrateWithSqlMonitor));
        }
    }
}
