/*
 * Writes a complete resync script to a TextWriter as six sections in a fixed order: preamble,
 * pre-scripts, the drift-correction body, post-scripts, footer and preserve section. Each section
 * comes from its own injected generator or renderer. All of them use the same template group and
 * ResyncScriptGenerationInfo. Each section is written to the writer as soon as it is produced,
 * with no buffering across sections. Only the correction body goes through
 * ITransactionalContentWriter, which receives it as a deferred delegate.
 */
using System.Collections.Generic;
using System.IO;
using Antlr4.StringTemplate;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.PatchScript;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.ScriptTemplate;
using ZalriLio.Versioning.Engine.Api.VersioningProject;

namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.DriftCorrection
{
    internal sealed class ResyncScriptWriter : IResyncScriptWriter
    {
        private readonly IPostScriptCombiner _postScriptCombiner;
        private readonly IPreScriptCombiner _preScriptCombiner;
        private readonly IPatchScriptPreambleGenerator _preambleGenerator;
        private readonly IDatabaseCheckRenderer _databaseCheckRenderer;
        private readonly IDriftCorrectionRenderer _driftCorrectionRenderer;
        private readonly ITransactionalContentWriter _transactionalContentWriter;
        private readonly IFooterGenerator _footerGenerator;
        private readonly IPreserveSectionRenderer _preserveSectionRenderer;

        public ResyncScriptWriter(IPostScriptCombiner postScriptCombiner,
            IPreScriptCombiner preScriptCombiner,
            IPatchScriptPreambleGenerator preambleGenerator,
            IDatabaseCheckRenderer databaseCheckRenderer,
            IDriftCorrectionRenderer driftCorrectionRenderer,
            ITransactionalContentWriter transactionalContentWriter,
            IFooterGenerator footerGenerator,
            IPreserveSectionRenderer preserveSectionRenderer)
        {
            _postScriptCombiner = postScriptCombiner;
            _preScriptCombiner = preScriptCombiner;
            _preambleGenerator = preambleGenerator;
            _databaseCheckRenderer = databaseCheckRenderer;
            _driftCorrectionRenderer = driftCorrectionRenderer;
            _transactionalContentWriter = transactionalContentWriter;
            _footerGenerator = footerGenerator;
            _preserveSectionRenderer = preserveSectionRenderer;
        }

        /// <summary>
        /// The order of these calls is the order of the sections in the output. If any generator
        /// throws, the earlier sections have already been written to textWriter.
        /// </summary>
        public void WriteScript(TextWriter textWriter, TemplateGroup templateGroup, ResyncScriptGenerationInfo scriptGenerationInfo)
        {
            WriteScriptPreamble(textWriter, templateGroup, scriptGenerationInfo);
            WritePreScripts(textWriter, templateGroup, scriptGenerationInfo);
            WriteTransactionalContent(textWriter, templateGroup, scriptGenerationInfo);
            WritePostScripts(textWriter, templateGroup, scriptGenerationInfo);
            WriteFooter(textWriter, templateGroup, scriptGenerationInfo);
            WritePreserveSection(textWriter, templateGroup, scriptGenerationInfo);
        }

        private void WriteScriptPreamble(TextWriter textWriter, TemplateGroup templateGroup, ResyncScriptGenerationInfo scriptGenerationInfo)
        {
            var scriptPreambleInfo = scriptGenerationInfo.ScriptPreambleInfo;
            // The preamble generator expects a PatchChangeScripts. Here it gets a
            // DeployOnceMigration built with no setters, plus the baseline and last migration
            // versions from the info.
            var patchChangeScripts = PatchChangeScripts.CreateBuilder()
                .SetMigrationToDeploy(DeployOnceMigration.CreateBuilder().Build())
                .SetBaselineVersion(scriptGenerationInfo.BaselineVersion)
                .SetLastMigrationVersion(scriptGenerationInfo.LastMigrationVersion)
                .Build();
            var settings = scriptGenerationInfo.Settings;
            textWriter.Write(_preambleGenerator.GenerateScriptPreamble(templateGroup, scriptPreambleInfo, patchChangeScripts, settings));
        }

        private void WritePreScripts(TextWriter textWriter, TemplateGroup templateGroup, ResyncScriptGenerationInfo scriptGenerationInfo)
        {
            textWriter.Write(_preScriptCombiner.CombinePreScripts(templateGroup, scriptGenerationInfo.PreScripts));
        }

        private void WriteTransactionalContent(TextWriter textWriter, TemplateGroup templateGroup, ResyncScriptGenerationInfo scriptGenerationInfo)
        {
            // The list holds exactly one entry. Its content is a lambda, so the database check and
            // correction SQL are rendered only when the transactional content writer calls the
            // delegate, not at this point.
            var transactionalContents = new List<TransactionalContent>
            {
                new TransactionalContent(() => CheckDatabaseAndWriteCorrectionScript(templateGroup, scriptGenerationInfo), TransactionHandlingMode.Auto)
            };

            // With a single entry, "separate transactions" yields one batch governed by
            // TransactionHandlingMode.Auto.
            _transactionalContentWriter.WriteBatchesInSeparateTransactions(textWriter, templateGroup, transactionalContents);
        }

        /// <summary>
        /// The check is concatenated before the correction SQL, so it comes first in the same
        /// batch. For example, check text "A" and correction text "B" give "AB". No separator is
        /// added here.
        /// </summary>
        private string CheckDatabaseAndWriteCorrectionScript(TemplateGroup templateGroup, ResyncScriptGenerationInfo scriptGenerationInfo)
        {
            string scriptContents = scriptGenerationInfo.ResyncScriptContents;

            var dbCheck = _databaseCheckRenderer.RenderDatabaseCheck(templateGroup);
            var driftCorrection = _driftCorrectionRenderer.Render(templateGroup, scriptContents);

            return dbCheck + driftCorrection;
        }

        private void WritePostScripts(TextWriter textWriter, TemplateGroup templateGroup, ResyncScriptGenerationInfo resyncScriptGenerationInfo)
        {
            textWriter.Write(_postScriptCombiner.CombinePostScripts(templateGroup, resyncScriptGenerationInfo.PostScripts));
        }

        private void WriteFooter(TextWriter textWriter, TemplateGroup templateGroup, ResyncScriptGenerationInfo scriptGenerationInfo)
        {
            // The footer receives only the IntegrateWithSqlMonitor flag from the info.
            textWriter.Write(_footerGenerator.GenerateFooter(templateGroup, scriptGenerationInfo.IntegrateWithSqlMonitor));
        }

        private void WritePreserveSection(TextWriter textWriter, TemplateGroup templateGroup, ResyncScriptGenerationInfo scriptGenerationInfo)
        {
            // The preserve section is written after the footer, so it is the last text in the
            // script.
            textWriter.Write(_preserveSectionRenderer.Render(templateGroup, scriptGenerationInfo.PreserveScriptContents));
        }
    }
}
