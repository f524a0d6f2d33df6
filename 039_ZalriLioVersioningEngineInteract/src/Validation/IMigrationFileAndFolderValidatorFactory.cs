/*
 * Returns the file and folder validator that fits a project's DatabaseProjectSettings.
 */
using ZalriLio.Versioning.Engine.Api.VersioningProject;

namespace ZalriLio.Versioning.Engine.Interaction.ProjectManipulation.Validation
{
    internal interface IMigrationFileAndFolderValidatorFactory
    {
        IMigrationFileAndFolderValidator GetValidator(DatabaseProjectSettings settings);
    }
}
