/*
 * Contract for exporting any release artifact as directed by its export parameters.
 */
using ZalriLio.DLMAutomation.Compare.Domain.ReleaseArtifacts;

namespace ZalriLio.DLMAutomation.Compare.Import
{
    public interface IReleaseArtifactExporter
    {
        void Export (IReleaseArtifact releaseArtifact, ExportReleaseArtifactParameters exportReleaseArtifactParameters);
    }
}
