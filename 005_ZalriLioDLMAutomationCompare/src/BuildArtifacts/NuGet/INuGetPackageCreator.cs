/*
 * Contract for building a NuGet package from a folder, id and version.
 */
namespace ZalriLio.DLMAutomation.Compare.BuildArtifacts.NuGet
{
    internal interface INuGetPackageCreator
    {
        NuGetPackage CreateFromFolder (string path, string id, string version, string packageDescription);
    }
}
