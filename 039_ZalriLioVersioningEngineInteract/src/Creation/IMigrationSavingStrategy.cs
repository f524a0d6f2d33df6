/*
 * Contract for a folder layout that decides where baseline and new migrations are saved and how
 * the next migration is named. StrategyType states which MigrationOrderingStrategy the layout
 * serves.
 */
using ZalriLio.Versioning.Engine.Api.Filesystem;
using ZalriLio.Versioning.Engine.Api.VersioningProject.Settings;

namespace ZalriLio.Versioning.Engine.Interaction.ProjectManipulation.Creation
{
    public interface IMigrationSavingStrategy
    {
        MigrationOrderingStrategy StrategyType { get; }

        string GetBaselineFolderPath(ProjectFileSystemInfo projectFileSystemInfo);

        string GetDefaultSaveLocationForNewMigration(ProjectFileSystemInfo projectFileSystemInfo);

        string GenerateNextMigrationName(string folderPath,ProjectFileSystemInfo projectFileSystemInfo);

        /// <summary>
        /// Returns whether a location suggested by the caller fits this layout.
        /// </summary>
        bool IsExpectedSaveLocation(string suggestedSaveLocation, ProjectFileSystemInfo projectFileSystemInfo);
    }
}
