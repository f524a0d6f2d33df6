/*
 * Writes a complete package deployment script to a TextWriter in a fixed order: preamble, combined
 * pre-scripts, an optional incremental migration header, the batches produced by the batch writer,
 * combined post-scripts and a footer. The two public entry points differ only in the template
 * group file they load, so the same sequence produces either the standard script or the Azure
 * variant. Every part is rendered with the same template group, and the parts are written straight
 * to the writer as they are produced.
 */
using System.IO;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.ScriptTemplate;

namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.PackageScript
{
    internal sealed class PackageScriptGenerator : IPackageScriptGenerator
    {
        private readonly ITemplateLibrary _templateLibrary;
        private readonly IPackageScriptPreambleGenerator _packageScriptPreambleGenerator;
        private readonly IIncrementalMigrationHeaderAppender _incrementalMigrationHeaderAppender;
        private readonly IPreScriptCombiner _preScriptCombiner;
        private readonly IPostScriptCombiner _postScriptCombiner;
        private readonly IPackageScriptBatchWriter _packageScriptBatchWriter;
        private readonly IFooterGenerator _footerGenerator;

        public PackageScriptGenerator(ITemplateLibrary templateLibrary, IPackageScriptPreambleGenerator packageScriptPreambleGenerator,
            IIncrementalMigrationHeaderAppender incrementalMigrationHeaderAppender, IPreScriptCombiner preScriptCombiner, 
            IPostScriptCombiner postScriptCombiner, IPackageScriptBatchWriter packageScriptBatchWriter, IFooterGenerator footerGenerator)
        {
            _templateLibrary = templateLibrary;
            _packageScriptPreambleGenerator = packageScriptPreambleGenerator;
            _incrementalMigrationHeaderAppender = incrementalMigrationHeaderAppender;
            _preScriptCombiner = preScriptCombiner;
            _postScriptCombiner = postScriptCombiner;
            _packageScriptBatchWriter = packageScriptBatchWriter;
            _footerGenerator = footerGenerator;
        }

        public void GeneratePackageDeploymentScript(TextWriter textWriter, PackageScriptGenerationInfo packageScriptGenerationInfo)
        {
            // The template group chosen here is passed to every later step, so all parts of one
            // script share one template set.
            var templateGroup = _templateLibrary.GetTemplateGroup("PackageScript.stg");
            GeneratePackageDeploymentScript(textWriter, templateGroup, packageScriptGenerationInfo);
        }

        public void GeneratePackageDeploymentScriptForAzure(TextWriter textWriter, PackageScriptGenerationInfo packageScriptGenerationInfo)
        {
            var templateGroup = _templateLibrary.GetTemplateGroup("PackageScript_Azure.stg");
            GeneratePackageDeploymentScript(textWriter, templateGroup, packageScriptGenerationInfo);
        }

        /// <summary>
        /// Steps run strictly in this order. Moving the batch writer call would put migrations
        /// before the pre-scripts or after the post-scripts.
        /// </summary>
        private void GeneratePackageDeploymentScript(TextWriter textWriter, Antlr4.StringTemplate.TemplateGroup templateGroup, PackageScriptGenerationInfo packageScriptGenerationInfo)
        {
            textWriter.Write(_packageScriptPreambleGenerator.GenerateScriptPreamble(templateGroup, packageScriptGenerationInfo));
            var parsedScripts = packageScriptGenerationInfo.ParsedScripts;

            textWriter.Write(_preScriptCombiner.CombinePreScripts(templateGroup, parsedScripts.PreScripts));

            // The header is written only when at least one deploy-once migration exists. A script
            // with only deploy-changes migrations skips it, but the batch writer still runs.
            if (parsedScripts.DeployOnceMigrations.Count > 0)
            {
                _incrementalMigrationHeaderAppender.WriteIncrementalMigrationHeader(textWriter);
            }

            _packageScriptBatchWriter.GenerateBatchesAndWriteToStream(textWriter, templateGroup, packageScriptGenerationInfo);

            textWriter.Write(_postScriptCombiner.CombinePostScripts(templateGroup, parsedScripts.PostScripts));

            // The footer receives only the SQL Monitor flag, not the whole generation info.
            textWriter.Write(_footerGenerator.GenerateFooter(templateGroup, packageScriptGenerationInfo.IntegrateWithSqlMonitor));
        }
    }
}
