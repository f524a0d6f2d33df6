/*
 * Converts build artifact metadata to and from JSON with Json.NET default settings; the exporter
 * writes this text as BuildArtifact.json and the zip importer reads it back.
 */
using Newtonsoft.Json;
using ZalriLio.DLMAutomation.Compare.Domain.BuildArtifacts;

namespace ZalriLio.DLMAutomation.Compare.BuildArtifacts
{
    internal class BuildArtifactMetadataSerializer : IBuildArtifactMetadataSerializer
    {
        public string Serialize(BuildArtifactMetadata buildArtifactMetadata)
        {
            return JsonConvert.SerializeObject(buildArtifactMetadata);
        }

        public BuildArtifactMetadata Deserialize(string json)
        {
            return JsonConvert.DeserializeObject<BuildArtifactMetadata>(json);
        }
    }
}
