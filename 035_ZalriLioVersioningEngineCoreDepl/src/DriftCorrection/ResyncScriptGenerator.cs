/*
 * Picks the StringTemplate group for a resync script and then hands the whole writing job to
 * IResyncScriptWriter. Both public methods pass the same writer the same info. They differ only in
 * which .stg file they load: the standard DriftCorrection.stg or DriftCorrection_Azure.stg.
 */
using System.IO;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.ScriptTemplate;

namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.DriftCorrection
{
    internal sealed class ResyncScriptGenerator : IResyncScriptGenerator
    {
        private readonly ITemplateLibrary _templateLibrary;
        private readonly IResyncScriptWriter _resyncScriptWriter;

        public ResyncScriptGenerator(ITemplateLibrary templateLibrary, IResyncScriptWriter resyncScriptWriter)
        {
            _templateLibrary = templateLibrary;
            _resyncScriptWriter = resyncScriptWriter;
        }

        public void GenerateScript(TextWriter textWriter, ResyncScriptGenerationInfo scriptGenerationInfo)
        {
            var templateGroup = _templateLibrary.GetTemplateGroup("DriftCorrection.stg");
            _resyncScriptWriter.WriteScript(textWriter, templateGroup, scriptGenerationInfo);
        }

        /// <summary>
        /// Identical to GenerateScript apart from the group name. Every section therefore renders
        /// from the Azure templates.
        /// </summary>
        public void GenerateScriptForAzure(TextWriter textWriter, ResyncScriptGenerationInfo scriptGenerationInfo)
        {
            var templateGroup = _templateLibrary.GetTemplateGroup("DriftCorrection_Azure.stg");
            _resyncScriptWriter.WriteScript(textWriter, templateGroup, scriptGenerationInfo);
        }
    }
}
