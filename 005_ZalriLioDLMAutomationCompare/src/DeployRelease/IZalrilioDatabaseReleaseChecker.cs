/*
 * Contract for a pre-deployment check of a release artifact against a connection string and a
 * versioning database project.
 */
using ZalriLio.DLMAutomation.Compare.Domain.ReleaseArtifacts;
using ZalriLio.Versioning.Core.VersioningProject;

namespace ZalriLio.DLMAutomation.Compare.DeployRelease
{
    internal interface IZalrilioDatabaseReleaseChecker
    {
        void PerformPreCheck (ZalrilioDatabaseReleaseArtifact releaseArtifact,
            string databaseConnectionString,
            IDatabaseProject readyRollDatabaseProject);
    }
}
