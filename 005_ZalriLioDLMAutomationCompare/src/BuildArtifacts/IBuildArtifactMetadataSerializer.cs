/*
 * Contract converting build artifact metadata to and from a JSON string.
 */
using ZalriLio.DLMAutomation.Compare.Domain.BuildArtifacts;

namespace ZalriLio.DLMAutomation.Compare.BuildArtifacts
{
    internal interface IBuildArtifactMetadataSerializer
    {
        BuildArtifactMetadata Deserialize (string json);

        string Serialize (BuildArtifactMetadata buildArtifactMetadata);
    }
}
