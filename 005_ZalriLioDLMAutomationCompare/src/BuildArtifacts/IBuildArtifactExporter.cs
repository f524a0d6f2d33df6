/*
 * Contract for exporting a build artifact to an output directory as NuGet or Zip, taking a force
 * flag and an abort-check callback.
 */
using ZalriLio.DLMAutomation.Compare.Domain.BuildArtifacts;

namespace ZalriLio.DLMAutomation.Compare.BuildArtifacts
{
    public interface IBuildArtifactExporter
    {
        string Export (string outputDirectory,
                       IBuildArtifact buildArtifact,
                       bool force,
                       BuildArtifactOutputFormat outputFormat,
                       System.Action checkForAbort);
    }
}
