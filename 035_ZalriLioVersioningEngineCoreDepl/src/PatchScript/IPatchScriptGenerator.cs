using System.IO;

namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.PatchScript
{
    public interface IPatchScriptGenerator
    {
        /// <summary>
        /// This is the non-Azure patch script form.
        /// </summary>
        void GenerateScript(TextWriter textWriter, PatchScriptGenerationInfo<PatchScriptPreambleInfo> scriptGenerationInfo);

        /// <summary>
        /// Generate an Azure version of the script, in which the script will only connect to the "master" database,
        /// rather than executing "USE".
        /// </summary>
        /// <param name="textWriter">The destination for the script.</param>
        /// <param name="scriptGenerationInfo">Information required to generate the script.</param>
        void GenerateScriptForAzure(TextWriter textWriter, PatchScriptGenerationInfo<PatchScriptPreambleInfo> scriptGenerationInfo);
    }
}
