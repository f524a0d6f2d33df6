/*
 * Writes a database build artifact to disk under folderPath/db, split into the docs, output,
 * dependencies and project subfolders named in BuildArtifactLayout. ExportToFolder drives the
 * export and calls one private writer per part; each writer builds its own path under db and
 * writes through the injected file system. The db folder is created first, and the output folder
 * is created even when there is neither a package script nor snapshot bytes, so db/output exists
 * after a successful export. Documentation and dependencies are skipped when null or empty, while
 * the project step always runs.
 */
using System.IO;
using System.Linq;
using System.Text;
using ZalriLio.DLMAutomation.Compare.Documentation;
using ZalriLio.DLMAutomation.Compare.Domain.BuildArtifacts;
using ZalriLio.DLMAutomation.Compare.Domain.Projects;
using ZalriLio.DLMAutomation.Shared.Extensions;
using ZalriLio.Shared.OSAbstractions.File;

namespace ZalriLio.DLMAutomation.Compare.BuildArtifacts.Folder
{
    internal class ZalrilioDatabaseBuildArtifactExporter : IZalrilioDatabaseBuildArtifactExporter
    {
        /// <summary>
        /// File-system abstraction through which every directory creation and file write in this
        /// exporter goes.
        /// </summary>
        private readonly IFileSystem _fileSystem;

        public ZalrilioDatabaseBuildArtifactExporter (IFileSystem fileSystem)
        {
            _fileSystem = fileSystem;
        }

        /// <summary>
        /// Steps run in a fixed order: db first, then docs, output, dependencies and project, each
        /// targeting its own subfolder of db.
        /// </summary>
        public void ExportToFolder (ZalrilioDatabaseBuildArtifact zalrilioDatabaseBuildArtifact, string folderPath)
        {
            CreateDatabaseFolder(folderPath);
            WriteDocumentation(zalrilioDatabaseBuildArtifact.SchemaDocumentation, folderPath);
            WriteOutputFolder(zalrilioDatabaseBuildArtifact, folderPath);
            WriteProjectDependencies(zalrilioDatabaseBuildArtifact, folderPath);
            WriteZalrilioDatabaseProject(zalrilioDatabaseBuildArtifact.ZalrilioDatabaseProject, folderPath);
        }

        private void WriteProjectDependencies (ZalrilioDatabaseBuildArtifact zalrilioDatabaseBuildArtifact,
            string folderPath)
        {
            // Returns before touching the disk when there are no dependencies, so an artifact
            // without any gets no db/dependencies folder.
            if (zalrilioDatabaseBuildArtifact.ProjectDependencies == null || !zalrilioDatabaseBuildArtifact.ProjectDependencies.Any())
                return;

            var projectDependenciesFolderPath = Path.Combine(folderPath, BuildArtifactLayout.DatabaseFolder, BuildArtifactLayout.ProjectDependenciesFolder);
            if (!Directory.Exists(projectDependenciesFolderPath))
                _fileSystem.CreateDirectory(projectDependenciesFolderPath);
            _fileSystem.WriteFilesToDisk(projectDependenciesFolderPath, zalrilioDatabaseBuildArtifact.ProjectDependencies);
        }

        private void CreateDatabaseFolder (string folderPath)
        {
            // For folderPath C:\out this creates C:\out\db, the parent that every other writer in
            // this class targets.
            var databaseFolderPath = Path.Combine(folderPath, BuildArtifactLayout.DatabaseFolder);
            _fileSystem.CreateDirectory(databaseFolderPath);
        }

        private void WriteDocumentation (SchemaDocumentation schemaDocumentation, string folderPath)
        {
            // A null documentation object and one with zero files are handled the same way: no
            // db/docs output at all.
            if (schemaDocumentation == null || !schemaDocumentation.Files.Any())
            {
                // Documentation generation might have failed.  It's optional.
                return;
            }

            // For folderPath C:\out this gives C:\out\db\docs.
            var dbDocsFolderPath = Path.Combine(folderPath, BuildArtifactLayout.DatabaseFolder, BuildArtifactLayout.DocumentationFolder);

            _fileSystem.WriteFilesToDisk(dbDocsFolderPath, schemaDocumentation.Files);
        }

        private void WriteOutputFolder (ZalrilioDatabaseBuildArtifact zalrilioDatabaseBuildArtifact, string folderPath)
        {
            var outputFolderPath = Path.Combine(folderPath, BuildArtifactLayout.DatabaseFolder, BuildArtifactLayout.OutputFolder);
            // Created unconditionally, so the folder exists even when both the script and the
            // snapshot are null.
            _fileSystem.CreateDirectory(outputFolderPath);
            // A null script writes no file; an empty string still writes a zero-length
            // PackageScript.sql, since its UTF-8 encoding is an empty array.
            if (zalrilioDatabaseBuildArtifact.PackageScript != null)
            {
                var packageScriptFilePath = Path.Combine(outputFolderPath, BuildArtifactLayout.PackageScriptFileName);
                _fileSystem.WriteAllBytes(packageScriptFilePath, Encoding.UTF8.GetBytes(zalrilioDatabaseBuildArtifact.PackageScript));
            }

            // The bytes are written unchanged; null skips the file, while an empty array writes a
            // zero-length SnapshotPackageBytes.bin.
            if (zalrilioDatabaseBuildArtifact.SnapshotPackageBytes != null)
            {
                var snapshotPackageFilepath = Path.Combine(outputFolderPath, BuildArtifactLayout.SnapshotPackageFileName);
                _fileSystem.WriteAllBytes(snapshotPackageFilepath, zalrilioDatabaseBuildArtifact.SnapshotPackageBytes);
            }
        }

        /// <summary>
        /// Unlike dependencies, there is no empty check here, so db/project is created even when
        /// the project has zero files.
        /// </summary>
        private void WriteZalrilioDatabaseProject (ZalrilioDatabaseProject zalrilioDatabaseProject, string folderPath)
        {
            var projectFolderPath = Path.Combine(folderPath, BuildArtifactLayout.DatabaseFolder, BuildArtifactLayout.ProjectFolder);
            if (!Directory.Exists(projectFolderPath))
                _fileSystem.CreateDirectory(projectFolderPath);

            _fileSystem.WriteFilesToDisk(projectFolderPath, zalrilioDatabaseProject.Files);
        }
    }
}
