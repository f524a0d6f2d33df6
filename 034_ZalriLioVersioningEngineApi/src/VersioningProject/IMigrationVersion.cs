/*
 * Marks a migration version; its only member is its string form.
 */
namespace ZalriLio.Versioning.Engine.Api.VersioningProject
{
    public interface IMigrationVersion
    {
        string ToString();
    }
}
