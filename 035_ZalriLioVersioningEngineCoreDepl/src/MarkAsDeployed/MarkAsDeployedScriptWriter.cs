/*
 * Writes a complete mark-as-imported or mark-as-not-deployed script into a TextWriter: first the
 * preamble, then one transactional block. The block's content is a lambda that renders the
 * management batches followed by the statements recording the change scripts. The transactional
 * content writer decides when to invoke that lambda and how to wrap it. The two public paths
 * differ only in which renderer method produces the recording statements.
 */
using System.Collections.Generic;
using System.IO;
using Antlr4.StringTemplate;
using ZalriLio.Versioning.Engine.Api.DatabaseInteraction;
using ZalriLio.Versioning.Engine.Api.VersioningProject;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.ChangeScripts;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.InternalSchema;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.InternalScripts;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.ScriptTemplate;

namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.MarkAsDeployed
{
    internal sealed class MarkAsDeployedScriptWriter : IMarkAsDeployedScriptWriter
    {
        private readonly IInternalScriptPreambleGenerator _preambleGenerator;
        private readonly ITransactionalContentWriter _transactionalContentWriter;
        private readonly IManagementBatchRenderer _managementBatchRenderer;
        private readonly IMarkScriptsAsDeployedRenderer _markScriptsAsDeployedRenderer;

        public MarkAsDeployedScriptWriter(
            IInternalScriptPreambleGenerator preambleGenerator,
            ITransactionalContentWriter transactionalContentWriter,
            IManagementBatchRenderer managementBatchRenderer,
            IMarkScriptsAsDeployedRenderer markScriptsAsDeployedRenderer)
        {
            _preambleGenerator = preambleGenerator;
            _transactionalContentWriter = transactionalContentWriter;
            _managementBatchRenderer = managementBatchRenderer;
            _markScriptsAsDeployedRenderer = markScriptsAsDeployedRenderer;
        }

        public void WriteMarkAsImportedScript(
            TextWriter textWriter,
            TemplateGroup templateGroup,
            MarkAsDeployedScriptGenerationInfo scriptGenerationInfo)
        {
            // Both parts go to the same writer in call order, so swapping these calls would place
            // the preamble after the body.
            WriteScriptPreamble(textWriter, templateGroup, scriptGenerationInfo);
            WriteMarkAsImported(textWriter, templateGroup, scriptGenerationInfo);
        }

        public void WriteMarkAsNotDeployedScript(
            TextWriter textWriter,
            TemplateGroup templateGroup,
            MarkAsDeployedScriptGenerationInfo scriptGenerationInfo)
        {
            WriteScriptPreamble(textWriter, templateGroup, scriptGenerationInfo);
            WriteMarkAsNotDeployed(textWriter, templateGroup, scriptGenerationInfo);
        }

        private void WriteScriptPreamble(
            TextWriter textWriter,
            TemplateGroup templateGroup,
            MarkAsDeployedScriptGenerationInfo scriptGenerationInfo)
        {
            // The preamble takes LastMigrationVersion from the change scripts, so ChangeScripts
            // must be set even though the preamble is the first thing written.
            textWriter.Write(_preambleGenerator.GenerateScriptPreamble(
                templateGroup,
                scriptGenerationInfo.ScriptPreambleInfo,
                scriptGenerationInfo.ChangeScripts.LastMigrationVersion,
                scriptGenerationInfo.Settings));
        }

        private void WriteMarkAsImported(TextWriter textWriter, TemplateGroup templateGroup,
            MarkAsDeployedScriptGenerationInfo scriptGenerationInfo)
        {
            // A single item is passed, so it forms the only transaction, using
            // TransactionHandlingMode.Auto. Its text is supplied as a lambda and is rendered only
            // when the transactional writer invokes it.
            var transactionalContents = new List<TransactionalContent>
            {
                new TransactionalContent(() => PerformTableSetupAndMarkAsImported(templateGroup, scriptGenerationInfo),
                    TransactionHandlingMode.Auto)
            };

            _transactionalContentWriter.WriteBatchesInSeparateTransactions(textWriter, templateGroup,
                transactionalContents);
        }

        private void WriteMarkAsNotDeployed(TextWriter textWriter, TemplateGroup templateGroup,
            MarkAsDeployedScriptGenerationInfo scriptGenerationInfo)
        {
            var transactionalContents = new List<TransactionalContent>
            {
                new TransactionalContent(() => PerformTableSetupAndMarkAsNotDeployed(templateGroup, scriptGenerationInfo),
                    TransactionHandlingMode.Auto)
            };

            _transactionalContentWriter.WriteBatchesInSeparateTransactions(textWriter, templateGroup,
                transactionalContents);
        }

        private string PerformTableSetupAndMarkAsImported(TemplateGroup templateGroup,
            MarkAsDeployedScriptGenerationInfo scriptGenerationInfo)
        {
            var setupInfo = scriptGenerationInfo.InternalSchemaSetupInfo;
            var settings = scriptGenerationInfo.Settings;
            // The string concatenation below puts the management batches ahead of the recording
            // statements; swapping the operands would reverse their order in the script.
            var managementBatchesRendered =
                _managementBatchRenderer.RenderManagementBatches(templateGroup, setupInfo, settings);
            // Migrations and programmable objects are both passed; either may be empty if the
            // builder never received any.
            var markScriptsAsDeployedRendered = _markScriptsAsDeployedRenderer.RenderAsImported(
                templateGroup,
                setupInfo.InternalSchemaInfo,
                scriptGenerationInfo.ChangeScripts.Migrations,
                scriptGenerationInfo.ChangeScripts.ProgrammableObjects);

            return managementBatchesRendered + markScriptsAsDeployedRendered;
        }

        private string PerformTableSetupAndMarkAsNotDeployed(TemplateGroup templateGroup,
            MarkAsDeployedScriptGenerationInfo scriptGenerationInfo)
        {
            var setupInfo = scriptGenerationInfo.InternalSchemaSetupInfo;
            var settings = scriptGenerationInfo.Settings;
            var managementBatchesRendered =
                _managementBatchRenderer.RenderManagementBatches(templateGroup, setupInfo, settings);
            // This is the same as the imported path except that RenderAsNotDeployed is called, so
            // both scripts produce identical setup output for the same inputs.
            var markScriptsAsDeployedRendered = _markScriptsAsDeployedRenderer.RenderAsNotDeployed(
                templateGroup,
                setupInfo.InternalSchemaInfo,
                scriptGenerationInfo.ChangeScripts.Migrations,
                scriptGenerationInfo.ChangeScripts.ProgrammableObjects);

            return managementBatchesRendered + markScriptsAsDeployedRendered;
        }
    }
}
