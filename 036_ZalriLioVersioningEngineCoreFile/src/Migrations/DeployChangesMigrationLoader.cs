/*
 * Builds a DeployChangesMigration from one script file. It records the file and its
 * project-relative display name and takes the baseline flag from project settings. The script
 * reader then reads the text, and a callback pulls metadata out of it and stores it on the
 * builder. When the metadata has no id of its own, an id is derived from the display name. Engine
 * errors raised while reading are rewrapped as a FileException that names the migration and
 * carries the file path.
 */
#region

using System;
using System.IO;
using log4net;
using ZalriLio.Versioning.Engine.Api.Exceptions;
using ZalriLio.Versioning.Engine.Api.Filesystem;
using ZalriLio.Versioning.Engine.Api.VersioningProject;
using ZalriLio.Versioning.Engine.Core.Filesystem.Metadata;

#endregion

namespace ZalriLio.Versioning.Engine.Core.Filesystem.Migrations
{
    internal sealed class DeployChangesMigrationLoader : IDeployChangesMigrationLoader
    {
        static readonly ILog Log = LogManager.GetLogger(typeof(DeployChangesMigrationLoader));

        readonly IScriptReader _scriptReader;
        private readonly ISqlAwareMigrationMetadataReader _sqlAwareMigrationMetadataReader;
        private readonly IDeterministicGuidGenerator _deterministicGuidGenerator;

        public DeployChangesMigrationLoader(
            IScriptReader scriptReader,
            ISqlAwareMigrationMetadataReader sqlAwareMigrationMetadataReader,
            IDeterministicGuidGenerator deterministicGuidGenerator)
        {
            _scriptReader = scriptReader;
            _sqlAwareMigrationMetadataReader = sqlAwareMigrationMetadataReader;
            _deterministicGuidGenerator = deterministicGuidGenerator;
        }

        public DeployChangesMigration LoadMigrationFromDisk(string filePath, ProjectFileSystemInfo projectFileSystemInfo)
        {
            var migrationBuilder = DeployChangesMigration.CreateBuilder();
            migrationBuilder.SetFile(new FileInfo(filePath));

            // Removes the project folder from the path, then any leading separator. For example,
            // project "C:\proj" and file "C:\proj\Changes\v.sql" give "Changes\v.sql", which is
            // used for logging, for errors and as the seed for the generated id.
            var displayName = filePath.Replace(projectFileSystemInfo.ProjectFolderPath, string.Empty).TrimStart(Path.DirectorySeparatorChar);
            migrationBuilder.SetDisplayName(displayName);

            Log.Debug($"Loading DeployChanges migration: {displayName}");

            // Settings alone decide this, before the file is read, so every DeployChanges script
            // in the same project gets the same baseline flag.
            migrationBuilder.SetBaseline(IsBaselined(projectFileSystemInfo.DatabaseProjectSettings));

            try
            {
                // The callback sets the metadata on the builder as a side effect and also returns
                // it to the script reader.
                var scriptContents = _scriptReader.ReadScriptAndHandleInlineDependencies(filePath, projectFileSystemInfo,
                    fileText =>
                    {
                        var migrationMetadata = _sqlAwareMigrationMetadataReader.ReadMigrationMetadata(fileText, projectFileSystemInfo.DatabaseProjectSettings);
                        SetMigrationMetadata(migrationBuilder, migrationMetadata, displayName);
                        return migrationMetadata;
                    });
                migrationBuilder.SetContents(scriptContents);
            }
            catch (VersioningEngineException ex)
            {
                // The original exception stays as the inner exception, so its details and type are
                // kept under the file-specific message.
                throw new FileException($"Error encountered while loading migration '{displayName}': {ex.Message}", ex, filePath);
            }

            return migrationBuilder.Build();
        }

        void SetMigrationMetadata(DeployChangesMigration.Builder migrationBuilder, MigrationMetadata migrationMetadata, string migrationSubPath)
        {
            // If the Id is not generated statically, we must set it deterministically.
            if (migrationMetadata.Id != default(Guid))
            {
                migrationBuilder.SetUsingStaticId(true);
                migrationBuilder.SetMetadata(migrationMetadata);
            }
            else
            {
                migrationBuilder.SetUsingStaticId(false);
                // The seed is the project-relative display name, so moving or renaming the file
                // changes the generated id.
                var id = _deterministicGuidGenerator.Create(DeterministicGuidGenerator.UrlNamespace, migrationSubPath);
                migrationBuilder.SetMetadata(new MigrationMetadata(id, migrationMetadata.TransactionHandlingMode, migrationMetadata.Condition, migrationMetadata.InlineDependencies));
            }
        }

        static bool IsBaselined(DatabaseProjectSettings settings)
        {
            // Both conditions must hold: the flag is set and the strategy is anything other than
            // None.
            return settings.BaselineAllDeployChangesMigrations &&
                   settings.BaseliningStrategy != Api.VersioningProject.Settings.BaseliningStrategy.None;
        }
    }
}
