/*
 * Contract for deploying a database release artifact using the given deployment parameters.
 */
using ZalriLio.DLMAutomation.Compare.Domain.ReleaseArtifacts;

namespace ZalriLio.DLMAutomation.Compare.Commands
{
    public interface IZalrilioDatabaseReleaseArtifactExecutor
    {
        void ApplyZalrilioDatabaseReleaseArtifact (ZalrilioDatabaseReleaseArtifact releaseArtifact,
            DeployReleaseArtifactParameters deployReleaseArtifactParameters);
    }
}
