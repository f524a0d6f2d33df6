/*
 * Orders migrations by file name, semantic version or file path.
 */
namespace ZalriLio.Versioning.Engine.Api.VersioningProject.Settings
{
    public enum MigrationOrderingStrategy
    {
        FileName,
        SemanticVersioning,
        FilePath
    }
}
