using System.IO;

namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.PackageScript
{
    public interface IPackageScriptGenerator
    {
        /// <summary>
        /// This is the non-Azure form of the package script.
        /// </summary>
        void GeneratePackageDeploymentScript(TextWriter textWriter, PackageScriptGenerationInfo packageScriptGenerationInfo);

        /// <summary>
        /// Generate an Azure version of the script, in which the script will only connect to the "master" database,
        /// rather than executing "USE".
        /// </summary>
        /// <param name="textWriter">The destination for the package script.</param>
        /// <param name="packageScriptGenerationInfo">Information required to generate the package script.</param>
        void GeneratePackageDeploymentScriptForAzure(TextWriter textWriter, PackageScriptGenerationInfo packageScriptGenerationInfo);
    }
}
