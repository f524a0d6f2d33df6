using System.IO;

namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.InternalScripts
{
    /// <summary>
    /// Contains the parts of script generation which are shared between the <see cref="DriftCorrection.ResyncScriptGenerator"/>
    /// and the ShadowDeploymentScriptGenerator.
    /// </summary>
    public interface IRevertScriptGenerator
    {
        /// <summary>
        /// Shared with the resync and shadow deployment generators, as noted above.
        /// </summary>
        void GenerateScript(TextWriter textWriter, RevertScriptGenerationInfo scriptGenerationInfo);

        /// <summary>
        /// Generate an Azure version of the script, in which the script will only connect to the "master" database,
        /// rather than executing "USE".
        /// </summary>
        /// <param name="textWriter">The destination for the script.</param>
        /// <param name="scriptGenerationInfo">Information required to generate the script.</param>
        void GenerateScriptForAzure(TextWriter textWriter, RevertScriptGenerationInfo scriptGenerationInfo);
    }
}
