/*
 * Internal contract that reads a SemanticVersion from assembly information under a folder.
 */
namespace ZalriLio.Versioning.Engine.Core.Filesystem.SemanticVersioning
{
    internal interface IAssemblyVersionReader
    {
        SemanticVersion GetVersionFromAssemblyInfo(string folderPath);
    }
}
