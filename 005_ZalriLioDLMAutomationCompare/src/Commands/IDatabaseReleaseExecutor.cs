/*
 * Contract for applying a database release using the supplied deployment parameters.
 */
using ZalriLio.DLMAutomation.Compare.Domain.ReleaseArtifacts;

namespace ZalriLio.DLMAutomation.Compare.Commands
{
    public interface IDatabaseReleaseExecutor
    {
        void ApplyDatabaseRelease (DatabaseRelease databaseRelease, DeployReleaseArtifactParameters deployReleaseArtifactParameters);
    }
}
