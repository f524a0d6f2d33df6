/*
 * Contract for reading a script file into ScriptContents, either as-is or with inline dependencies
 * handled, using a caller-supplied function that maps a string to MigrationMetadata.
 */
using System;
using ZalriLio.Versioning.Engine.Api.Filesystem;
using ZalriLio.Versioning.Engine.Api.VersioningProject;

namespace ZalriLio.Versioning.Engine.Core.Filesystem.Migrations
{
    public interface IScriptReader
    {
        ScriptContents ReadScript(string filePath);

        ScriptContents ReadScriptAndHandleInlineDependencies(
            string filePath,
            ProjectFileSystemInfo projectFileSystemInfo,
            Func<string, MigrationMetadata> getMetadata);
    }
}
