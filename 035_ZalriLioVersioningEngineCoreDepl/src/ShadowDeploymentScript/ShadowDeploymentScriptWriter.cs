/*
 * Writes a complete shadow deployment script to one TextWriter in five sections: the internal
 * script preamble, pre-deployment scripts, an optional database creation block, the change scripts
 * and the post-deployment scripts. Every section is rendered from the same template group and the
 * same generation info. All but the change scripts are rendered to strings and written whole; the
 * change script writer writes to the stream itself.
 */
using Antlr4.StringTemplate;
using ZalriLio.Versioning.Engine.Api.DatabaseInteraction;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.InternalSchema;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.InternalScripts;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.PatchScript;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.ScriptTemplate;
using System.Diagnostics.CodeAnalysis;
using System.IO;

namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.ShadowDeploymentScript
{
    [SuppressMessage("ReSharper", "ClassNeverInstantiated.Global", Justification = "Instantiated implicitly by Autofac.")]
    internal sealed class ShadowDeploymentScriptWriter : IShadowDeploymentScriptWriter
    {
        private readonly IPostScriptCombiner _postScriptCombiner;
        private readonly IPreScriptCombiner _preScriptCombiner;
        private readonly IInternalScriptPreambleGenerator _preambleGenerator;
        private readonly IShadowDeploymentChangeScriptWriter _changeScriptWriter;
        private readonly IDatabaseCreationGenerator _databaseCreationGenerator;

        public ShadowDeploymentScriptWriter(
            IPostScriptCombiner postScriptCombiner,
            IPreScriptCombiner preScriptCombiner,
            IInternalScriptPreambleGenerator preambleGenerator,
            IShadowDeploymentChangeScriptWriter changeScriptWriter,
            IDatabaseCreationGenerator databaseCreationGenerator)
        {
            _postScriptCombiner = postScriptCombiner;
            _preScriptCombiner = preScriptCombiner;
            _preambleGenerator = preambleGenerator;
            _changeScriptWriter = changeScriptWriter;
            _databaseCreationGenerator = databaseCreationGenerator;
        }

        public void WriteScript(TextWriter textWriter, TemplateGroup templateGroup, PatchScriptGenerationInfo<InternalScriptPreambleInfo> scriptGenerationInfo)
        {
            // The order of these calls is the order of sections in the output: pre-deployment
            // scripts come before the database creation block and the migrations, and
            // post-deployment scripts come last. The writer is neither flushed nor closed here, so
            // that stays with the caller.
            WriteScriptPreamble(textWriter, templateGroup, scriptGenerationInfo);
            WritePreScripts(textWriter, templateGroup, scriptGenerationInfo);
            OptionallyWriteDatabaseCreation(textWriter, templateGroup, scriptGenerationInfo.InternalSchemaSetupInfo);
            WriteMigrations(textWriter, templateGroup, scriptGenerationInfo);
            WritePostScripts(textWriter, templateGroup, scriptGenerationInfo);
        }

        private void WriteScriptPreamble(
            TextWriter textWriter,
            TemplateGroup templateGroup,
            PatchScriptGenerationInfo<InternalScriptPreambleInfo> scriptGenerationInfo)
        {
            // The preamble generator receives the preamble info, the last migration version among
            // the change scripts and the project settings, all taken from the same generation
            // info.
            textWriter.Write(_preambleGenerator.GenerateScriptPreamble(
                templateGroup,
                scriptGenerationInfo.ScriptPreambleInfo,
                scriptGenerationInfo.ChangeScripts.LastMigrationVersion,
                scriptGenerationInfo.Settings));
        }

        private void WritePreScripts(
            TextWriter textWriter,
            TemplateGroup templateGroup,
            PatchScriptGenerationInfo<InternalScriptPreambleInfo> scriptGenerationInfo)
        {
            // Pre-deployment scripts are read and combined into one string before anything is
            // written for them.
            textWriter.Write(_preScriptCombiner.CombinePreScripts(templateGroup, scriptGenerationInfo.ChangeScripts.PreScripts));
        }

        private void OptionallyWriteDatabaseCreation(
            TextWriter textWriter,
            TemplateGroup templateGroup,
            InternalSchemaSetupInfo internalSchemaSetupInfo)
        {
            // Database creation is written only when AutoCreateDatabase is set; otherwise the
            // script moves straight from the pre-deployment scripts to the change scripts.
            if (internalSchemaSetupInfo.AutoCreateDatabase)
            {
                textWriter.Write(_databaseCreationGenerator.GenerateDatabaseCreation(templateGroup));
            }
        }

        private void WriteMigrations(
            TextWriter textWriter,
            TemplateGroup templateGroup,
            PatchScriptGenerationInfo<InternalScriptPreambleInfo> scriptGenerationInfo)
        {
            // Unlike the other sections, the change scripts are given the writer itself and the
            // full generation info, including settings and internal schema setup.
            _changeScriptWriter.GenerateBatchesAndWriteToStream(
                textWriter,
                templateGroup,
                scriptGenerationInfo);
        }

        private void WritePostScripts(
            TextWriter textWriter,
            TemplateGroup templateGroup,
            PatchScriptGenerationInfo<InternalScriptPreambleInfo> scriptGenerationInfo)
        {
            // Post-deployment scripts are written last, after every change script.
            textWriter.Write(_postScriptCombiner.CombinePostScripts(templateGroup, scriptGenerationInfo.ChangeScripts.PostScripts));
        }
    }
}
