/*
 * Contract that reports whether a sandbox deployment is pending for a project.
 */
using ZalriLio.Versioning.Core.VersioningProject;

namespace ZalriLio.Versioning.Core.VersioningProjectMigrations
{
    public interface ISandboxDeployStatusProvider
    {
        bool IsSandboxDeployPending(
            IDatabaseProject databaseProject
            );
    }
}
