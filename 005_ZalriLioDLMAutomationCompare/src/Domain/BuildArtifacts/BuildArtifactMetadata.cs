/*
 * Immutable holder for a package's id, version and description, which the build artifact
 * constructors copy into their own properties.
 */
namespace ZalriLio.DLMAutomation.Compare.Domain.BuildArtifacts
{
    public class BuildArtifactMetadata
    {
        public BuildArtifactMetadata(string packageId, string version, string packageDescription)
        {
            PackageDescription = packageDescription;
            Version = version;
            PackageId = packageId;
        }

        public string PackageId { get; }

        public string Version { get; }

        public string PackageDescription { get; }
    }
}
