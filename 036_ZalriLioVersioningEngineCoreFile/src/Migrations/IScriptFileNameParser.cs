/*
 * Contract validating script file names and reading their nullable numeric prefix and padded
 * length.
 */
namespace ZalriLio.Versioning.Engine.Core.Filesystem.Migrations
{
    public interface IScriptFileNameParser
    {
        bool IsValidFileName(string fileName);

        int GetFilePrefixPaddedStringLength(string fileName);

        int? GetFilePrefix(string fileName);
    }
}
