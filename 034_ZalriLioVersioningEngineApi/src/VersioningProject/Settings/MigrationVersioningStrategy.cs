/*
 * Chooses between no migration versioning and semantic versioning.
 */
namespace ZalriLio.Versioning.Engine.Api.VersioningProject.Settings
{
    public enum MigrationVersioningStrategy
    {
        None,
        SemanticVersioning
    }
}
