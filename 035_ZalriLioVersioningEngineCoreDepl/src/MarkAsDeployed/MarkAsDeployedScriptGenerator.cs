/*
 * Produces mark-as-imported and mark-as-not-deployed scripts by fetching a template group and
 * handing it to the script writer, which renders everything into the supplied TextWriter. Each
 * pair of methods differs only in the template file: "InternalScript.stg" for the standard
 * variants and "InternalScript_Azure.stg" for the Azure ones. The template group is looked up
 * afresh on every call.
 */
using System.IO;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.ScriptTemplate;

namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.MarkAsDeployed
{
    internal sealed class MarkAsDeployedScriptGenerator : IMarkAsDeployedScriptGenerator
    {
        private readonly ITemplateLibrary _templateLibrary;
        private readonly IMarkAsDeployedScriptWriter _scriptWriter;

        public MarkAsDeployedScriptGenerator(ITemplateLibrary templateLibrary,
            IMarkAsDeployedScriptWriter scriptWriter)
        {
            _templateLibrary = templateLibrary;
            _scriptWriter = scriptWriter;
        }

        public void GenerateMarkAsImportedScript(TextWriter textWriter,
            MarkAsDeployedScriptGenerationInfo scriptGenerationInfo)
        {
            var templateGroup = _templateLibrary.GetTemplateGroup("InternalScript.stg");
            _scriptWriter.WriteMarkAsImportedScript(textWriter, templateGroup, scriptGenerationInfo);
        }

        /// <summary>
        /// Only the template group differs from GenerateMarkAsImportedScript, so switching dialect
        /// never changes the writer path.
        /// </summary>
        public void GenerateMarkAsImportedScriptForAzure(TextWriter textWriter, MarkAsDeployedScriptGenerationInfo scriptGenerationInfo)
        {
            var templateGroup = _templateLibrary.GetTemplateGroup("InternalScript_Azure.stg");
            _scriptWriter.WriteMarkAsImportedScript(textWriter, templateGroup, scriptGenerationInfo);
        }

        public void GenerateMarkAsNotDeployedScript(TextWriter textWriter,
            MarkAsDeployedScriptGenerationInfo scriptGenerationInfo)
        {
            var templateGroup = _templateLibrary.GetTemplateGroup("InternalScript.stg");
            _scriptWriter.WriteMarkAsNotDeployedScript(textWriter, templateGroup, scriptGenerationInfo);
        }

        public void GenerateMarkAsNotDeployedScriptForAzure(TextWriter textWriter,
            MarkAsDeployedScriptGenerationInfo scriptGenerationInfo)
        {
            var templateGroup = _templateLibrary.GetTemplateGroup("InternalScript_Azure.stg");
            _scriptWriter.WriteMarkAsNotDeployedScript(textWriter, templateGroup, scriptGenerationInfo);
        }
    }
}
