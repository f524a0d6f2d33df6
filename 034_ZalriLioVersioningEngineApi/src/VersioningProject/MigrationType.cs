/*
 * Names three kinds of migration: deploy once, deploy changes, or ad hoc.
 */
namespace ZalriLio.Versioning.Engine.Api.VersioningProject
{
    public enum MigrationType
    {
        DeployOnce,
        DeployChanges,
        AdHoc
    }
}
