/*
 * Internal contract mapping a folder path to its ScriptFolderType, and a folder type back to the
 * project folder paths that have that type.
 */
using System.Collections.Generic;
using ZalriLio.Versioning.Engine.Api.Filesystem;

namespace ZalriLio.Versioning.Engine.Core.Filesystem.Scripts
{
    internal interface IScriptFolderTypeRetriever
    {
        ScriptFolderType RetrieveScriptFolderType(
            string folderPath,
            ProjectFileSystemInfo projectFileSystemInfo);

        IReadOnlyCollection<string> GetFolderPathsForFolderType(
            ProjectFileSystemInfo projectFileSystemInfo,
            ScriptFolderType folderType);
    }
}
