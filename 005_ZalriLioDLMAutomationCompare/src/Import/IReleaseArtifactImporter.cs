/*
 * Contract to import a release artifact from a path, given the parameter name it came from.
 */
using ZalriLio.DLMAutomation.Compare.Domain.ReleaseArtifacts;

namespace ZalriLio.DLMAutomation.Compare.Import
{
    public interface IReleaseArtifactImporter
    {
        IReleaseArtifact Import (string path, string parameterName);
    }
}
