/*
 * Rejects a set of scripts when any ID is shared by more than one script, with deploy-once
 * migrations and programmable objects counted together in one pool. Validate gathers an (ID, full
 * path) pair for every script, groups the pairs by ID and keeps only groups with two or more
 * entries. Each entry after the first in a group becomes a file error that points back to the
 * first entry's file. All errors are thrown together in one FileException, and paths in the
 * messages are shown relative to the project folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ZalriLio.Versioning.Engine.Api.Exceptions;
using ZalriLio.Versioning.Engine.Api.Filesystem;
using ZalriLio.Versioning.Engine.Api.VersioningProject;
using ZalriLio.Versioning.Engine.Interaction.ProjectManipulation.MigrationLoad;

namespace ZalriLio.Versioning.Engine.Interaction.ProjectManipulation.Validation
{
    internal sealed class DuplicateIdChecker : IScriptsValidator
    {
        public void Validate(ProjectFileSystemInfo projectFileSystemInfo, Scripts scripts)
        {
            var deployOnceMigrationsIdAndPaths = scripts.Migrations
                .Select(migration => Tuple.Create(migration.Metadata.Id, migration.MigrationFile.FullName));
            var deployChangesMigrationsIdAndPaths = scripts.ProgrammableObjects
                .Select(programmableObject => Tuple.Create(programmableObject.Metadata.Id, programmableObject.MigrationFile.FullName));
            
            // Migrations are concatenated before programmable objects, so when both share an ID
            // the migration counts as the first. For example, IDs A, B, A give one group for A
            // with two paths, and B is dropped.
            var scriptsWithDuplicateIdAndPaths = deployOnceMigrationsIdAndPaths
                .Concat(deployChangesMigrationsIdAndPaths)
                .GroupBy(entry => entry.Item1)
                .Where(g => g.Count() > 1)
                .ToDictionary(g => g.Key, g => g.Select(entry => entry.Item2));

            var projectFolderPath = projectFileSystemInfo.ProjectFolderPath;
            var errorsForDuplicatedIds = scriptsWithDuplicateIdAndPaths
                .SelectMany(idAndPaths => DuplicateIdErrorInfo(projectFolderPath, idAndPaths)).ToList();

            if (errorsForDuplicatedIds.Count > 0)
            {
                throw new FileException("Duplicate script ids found", errorsForDuplicatedIds);
            }
        }

        private static IEnumerable<FileErrorInfo> DuplicateIdErrorInfo(
            string projectFolderPath,
            KeyValuePair<Guid,
                    IEnumerable<string>>
                idAndPaths)
        {
            // First cannot fail here because every group that reaches this point has at least two
            // paths. Only the later paths are reported, so a group of three yields two errors.
            var firstMigrationWithDuplicatedId = idAndPaths.Value.First();
            return idAndPaths.Value.Skip(1)
                .Select(path => DuplicateIdErrorInfo(projectFolderPath, path, firstMigrationWithDuplicatedId));
        }

        private static FileErrorInfo DuplicateIdErrorInfo(
            string projectFolderPath,
            string path,
            string firstMigrationWithDuplicatedId)
        {
            var errorMessage = $"The Migration ID in this script file ({GetSubPath(path, projectFolderPath)}) duplicates that of " +
                               $"another migration ({GetSubPath(firstMigrationWithDuplicatedId, projectFolderPath)}). To assign a unique ID to the migration, " +
                               "open the file in Visual Studio, remove the <Migration /> tag, save and click 'Insert Metadata'.";

            // Line and column are 0 because the error concerns the whole file, not a position
            // inside it.
            return new FileErrorInfo(path, errorMessage, 0, 0);
        }

        private static string GetSubPath(string filePath, string basePath)
        {
            // Strips the base path from the file path and then any leading separator. For example,
            // base C:\proj and path C:\proj\Migrations\1.sql give Migrations\1.sql.
            return filePath.Replace(basePath, "").TrimStart(Path.DirectorySeparatorChar);
        }
    }
}
