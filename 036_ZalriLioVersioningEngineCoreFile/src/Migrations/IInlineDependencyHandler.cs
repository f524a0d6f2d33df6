/*
 * Internal contract that takes a script's path and text and returns the text adapted for inline
 * dependencies.
 */
using ZalriLio.Versioning.Engine.Api.Filesystem;

namespace ZalriLio.Versioning.Engine.Core.Filesystem.Migrations
{
    internal interface IInlineDependencyHandler
    {
        string AdaptScriptTextForInlineDependencies(
            string filePath,
            string scriptText,
            ProjectFileSystemInfo projectFileSystemInfo);
    }
}
