using System.IO;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.InternalScripts;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.PatchScript;

namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.ShadowDeploymentScript
{
    /// <summary>
    /// Generates shadow deployment scripts, which record no schema changes and have no effect on a database's SQL Compare deployment snapshot.
    /// </summary>
    public interface IShadowDeploymentScriptGenerator
    {
        /// <summary>
        /// This is the non-Azure shadow form. It uses the InternalScriptPreambleInfo preamble type.
        /// </summary>
        void GenerateScript(TextWriter textWriter,
            PatchScriptGenerationInfo<InternalScriptPreambleInfo> scriptGenerationInfo);

        /// <summary>
        /// Generate an Azure version of the script, in which the script will only connect to the "master" database,
        /// rather than executing "USE".
        /// </summary>
        /// <param name="textWriter">The destination for the script.</param>
        /// <param name="scriptGenerationInfo">Information required to generate the script.</param>
        void GenerateScriptForAzure(TextWriter textWriter,
            PatchScriptGenerationInfo<InternalScriptPreambleInfo> scriptGenerationInfo);
    }
}
