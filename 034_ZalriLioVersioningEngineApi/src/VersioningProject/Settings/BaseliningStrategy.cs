/*
 * Chooses between no baselining, folder-based baselining and file-based baselining.
 */
namespace ZalriLio.Versioning.Engine.Api.VersioningProject.Settings
{
    public enum BaseliningStrategy
    {
        None,
        FolderBased,
        FileBased
    }
}
