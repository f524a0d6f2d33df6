/*
 * Sync target: DeployChanges also lets unsupported changes be moved to their own subfolder.
 */
namespace ZalriLio.Versioning.Core.VersioningProjectFilesystem
{
    public enum ProjectSyncType
    {
        DeployChanges,
        OfflineSchemaModel
    }
}
