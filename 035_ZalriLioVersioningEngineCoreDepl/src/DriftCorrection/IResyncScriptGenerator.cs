using System.IO;

namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.DriftCorrection
{
    /// <summary>
    /// Generates resync scripts. There is a standard variant and an Azure variant.
    /// </summary>
    public interface IResyncScriptGenerator
    {
        /// <summary>
        /// This is the non-Azure form, which the Azure summary below contrasts with one that
        /// executes "USE".
        /// </summary>
        void GenerateScript(TextWriter textWriter, ResyncScriptGenerationInfo scriptGenerationInfo);

        /// <summary>
        /// Generate an Azure version of the script, in which the script will only connect to the "master" database,
        /// rather than executing "USE".
        /// </summary>
        /// <param name="textWriter">The destination for the script.</param>
        /// <param name="scriptGenerationInfo">Information required to generate the script.</param>
        void GenerateScriptForAzure(TextWriter textWriter, ResyncScriptGenerationInfo scriptGenerationInfo);
    }
}
