/*
 * Contract classifying folders and files by type; RetrieveValidScriptType also takes the
 * collection of ScriptType values acceptable to the caller, and the folder method has the same
 * signature as IScriptFolderTypeRetriever's.
 */
using System.Collections.Generic;
using ZalriLio.Versioning.Engine.Api.Filesystem;

namespace ZalriLio.Versioning.Engine.Core.Filesystem.Scripts
{
    public interface IScriptTypeRetriever
    {
        ScriptFolderType RetrieveScriptFolderType(
            string folderPath,
            ProjectFileSystemInfo projectFileSystemInfo
        );

        ScriptType RetrieveScriptType(
            string filePath,
            ProjectFileSystemInfo projectFileSystemInfo
        );

        ScriptType RetrieveValidScriptType(
            string filePath,
            ProjectFileSystemInfo projectFileSystemInfo,
            IReadOnlyCollection<ScriptType> validTypes
        );
    }
}
