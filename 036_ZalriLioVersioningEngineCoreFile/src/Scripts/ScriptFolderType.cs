/*
 * Folder categories; Unknown is listed first, so it is the default value.
 */
namespace ZalriLio.Versioning.Engine.Core.Filesystem.Scripts
{
    public enum ScriptFolderType
    {
        Unknown,
        DeployOnce,
        DeployChanges,
        SchemaObject,
        PreScript,
        PostScript
    }
}
