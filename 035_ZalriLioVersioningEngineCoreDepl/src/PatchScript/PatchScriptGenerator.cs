/*
 * Chooses the template group for a patch script and hands the writing to the patch script writer.
 * The two public methods differ only in which group file they load. The name passed in is relative
 * to the template library's root folder. Repeated calls reuse the cached group.
 */
using System.IO;
using Antlr4.StringTemplate;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.ScriptTemplate;

namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.PatchScript
{
    internal sealed class PatchScriptGenerator : IPatchScriptGenerator
    {
        private readonly ITemplateLibrary _templateLibrary;
        private readonly IPatchScriptWriter _patchScriptWriter;

        public PatchScriptGenerator(ITemplateLibrary templateLibrary, IPatchScriptWriter patchScriptWriter)
        {
            _templateLibrary = templateLibrary;
            _patchScriptWriter = patchScriptWriter;
        }

        public void GenerateScript(TextWriter textWriter, PatchScriptGenerationInfo<PatchScriptPreambleInfo> scriptGenerationInfo)
        {
            var templateGroup = _templateLibrary.GetTemplateGroup("PatchScript.stg");
            _patchScriptWriter.WriteScript(textWriter, templateGroup, scriptGenerationInfo);
        }

        public void GenerateScriptForAzure(TextWriter textWriter, PatchScriptGenerationInfo<PatchScriptPreambleInfo> scriptGenerationInfo)
        {
            var templateGroup = _templateLibrary.GetTemplateGroup("PatchScript_Azure.stg");
            _patchScriptWriter.WriteScript(textWriter, templateGroup, scriptGenerationInfo);
        }
    }
}
