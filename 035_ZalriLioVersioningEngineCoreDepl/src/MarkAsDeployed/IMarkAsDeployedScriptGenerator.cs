using System.IO;

namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.MarkAsDeployed
{
    /// <summary>
    /// Generates scripts that update the migration log without running the migrations themselves.
    /// Each kind has an Azure variant.
    /// </summary>
    public interface IMarkAsDeployedScriptGenerator
    {
        /// <summary>
        /// Records the supplied migrations as imported.
        /// </summary>
        void GenerateMarkAsImportedScript(TextWriter textWriter, MarkAsDeployedScriptGenerationInfo scriptGenerationInfo);

        /// <summary>
        /// Generate an Azure version of the script, in which the script will only connect to the "master" database,
        /// rather than executing "USE".
        /// </summary>
        /// <param name="textWriter">The destination for the script.</param>
        /// <param name="scriptGenerationInfo">Information required to generate the script.</param>
        void GenerateMarkAsImportedScriptForAzure(TextWriter textWriter, MarkAsDeployedScriptGenerationInfo scriptGenerationInfo);

        /// <summary>
        /// Records the supplied migrations as not deployed. This is the counterpart of the imported
        /// script.
        /// </summary>
        void GenerateMarkAsNotDeployedScript(TextWriter textWriter, MarkAsDeployedScriptGenerationInfo scriptGenerationInfo);

        /// <summary>
        /// Generate an Azure version of the script, in which the script will only connect to the "master" database,
        /// rather than executing "USE".
        /// </summary>
        /// <param name="textWriter">The destination for the script.</param>
        /// <param name="scriptGenerationInfo">Information required to generate the script.</param>
        void GenerateMarkAsNotDeployedScriptForAzure(TextWriter textWriter, MarkAsDeployedScriptGenerationInfo scriptGenerationInfo);
    }
}
