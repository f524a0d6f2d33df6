/*
 * Contract for getting a NuGet package builder from a nuspec stream, package folder, id, semantic
 * version and description.
 */
using System.IO;
using NuGet;

namespace ZalriLio.DLMAutomation.Compare.BuildArtifacts.NuGet
{
    internal interface IDatabasePackageBuilderProvider
    {
        IPackageBuilder GetPackageBuilder (
            Stream nuspecStream,
            string packageFolderPath,
            string packageId,
            SemanticVersion version,
            string packageDescription);
    }
}
