/*
 * Produces migration script file names: a default name from a prefix length, or the name that
 * follows a given last migration path.
 */
namespace ZalriLio.Versioning.Engine.Interaction.ProjectManipulation.Creation
{
    internal interface IMigrationScriptFileNameGenerator
    {
        string GenerateDefaultScriptFileName(int defaultPrefixLength);

        string GenerateNextMigrationScriptFileName(string lastMigrationFilePath);
    }
}
