/*
 * Checks a project's migration files and folders against one layout. StrategyType tells which
 * MigrationOrderingStrategy the implementation covers.
 */
using ZalriLio.Versioning.Engine.Api.Filesystem;
using ZalriLio.Versioning.Engine.Api.VersioningProject.Settings;

namespace ZalriLio.Versioning.Engine.Interaction.ProjectManipulation.Validation
{
    internal interface IMigrationFileAndFolderValidator
    {
        MigrationOrderingStrategy StrategyType { get; }

        void Validate(ProjectFileSystemInfo projectFileSystemInfo);
    }
}
