/*
 * Contract for loading a build artifact back from a package file path.
 */
using ZalriLio.DLMAutomation.Compare.Domain.BuildArtifacts;

namespace ZalriLio.DLMAutomation.Compare.BuildArtifacts
{
    public interface IBuildArtifactImporter
    {
        IBuildArtifact Import (string packageFilePath);
    }
}
