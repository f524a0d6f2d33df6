/*
 * Contract that checks whether a string is a valid semantic version and parses it.
 */
namespace ZalriLio.Versioning.Engine.Core.Filesystem.SemanticVersioning
{
    public interface ISemanticVersionParser
    {
        bool IsValidSemanticVersion(string version);

        SemanticVersion Parse(string version);
    }
}
