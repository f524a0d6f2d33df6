/*
 * Packs a folder into NuGet package bytes, using an embedded nuspec template and the builder
 * provider to fill in the id, version and description.
 */
using System.IO;
using System.Reflection;
using ZalriLio.DLMAutomation.Compare.BuildArtifacts.Folder;
using ZalriLio.DLMAutomation.Shared.OS.Temp;

namespace ZalriLio.DLMAutomation.Compare.BuildArtifacts.NuGet
{
    internal class NuGetPackageCreator : INuGetPackageCreator
    {
        private readonly IDatabasePackageBuilderProvider _databasePackageBuilderProvider;

        public NuGetPackageCreator(
            IDatabasePackageBuilderProvider databasePackageBuilderProvider
        )
        {
            _databasePackageBuilderProvider = databasePackageBuilderProvider;
        }

        public NuGetPackage CreateFromFolder(string path, string id, string version, string packageDescription)
        {
            using (var nuspecStream = GetNuspecContents())
            {
                // The version string must parse as a NuGet semantic version, such as 1.2.0 or
                // 1.2.0-beta, or Parse throws before any package is built.
                var packageBuilder = _databasePackageBuilderProvider.GetPackageBuilder(nuspecStream, path, id, global::NuGet.SemanticVersion.Parse(version), packageDescription);

                using (var packageContents = new MemoryStream())
                {
                    // The package is saved to memory and copied out as an array, so callers
                    // receive bytes rather than a file or an open stream.
                    packageBuilder.Save(packageContents);

                    return new NuGetPackage(packageContents.ToArray());
                }
            }
        }

        private static Stream GetNuspecContents()
        {
            return typeof(NuGetPackageCreator).Assembly.GetManifestResourceStream("BuildArtifact.nuspec");
        }
    }
}
