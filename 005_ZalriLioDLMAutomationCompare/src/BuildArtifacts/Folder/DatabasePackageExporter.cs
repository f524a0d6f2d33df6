using System.IO;
using System.Linq;
using ZalriLio.DLMAutomation.Compare.Documentation;
using ZalriLio.DLMAutomation.Compare.Domain.BuildArtifacts;
using ZalriLio.DLMAutomation.Compare.Domain.Projects;
using ZalriLio.DLMAutomation.Shared.Extensions;
using ZalriLio.Shared.OSAbstractions.File;

namespace ZalriLio.DLMAutomation.Compare.BuildArtifacts.Folder
{
    internal class DatabasePackageExporter : IDatabasePackageExporter
    {
        private readonly IFileSystem _fileSystem;

        public DatabasePackageExporter (IFileSystem fileSystem)
        {
            _fileSystem = fileSystem;
        }

        /// <summary>
        /// Scripts are written first so the emptiness check below sees them; documentation is
        /// written last, so it never prevents the placeholder.
        /// </summary>
        public void ExportToFolder (DatabasePackage databasePackage, string folderPath)
        {
            // Example: with folderPath "out", scripts land under "out/db/state".
            var scriptsFolderDirectory = Path.Combine(folderPath, BuildArtifactLayout.DatabaseFolder, BuildArtifactLayout.StateFolder);

            // The scripts folder comes before the placeholder check, which only looks for files
            // after this write.
            WriteScriptsFolder(databasePackage.ScriptsFolder, scriptsFolderDirectory);

            // If nothing was written at all, drop a placeholder 'ignored' file in the state folder.
            if (!_fileSystem.EnumerateFiles(folderPath, "*", SearchOption.AllDirectories).Any())
                EmitIgnoredFile(scriptsFolderDirectory);

            // Documentation is optional and skipped when null or empty, so the package may hold
            // only scripts or only the placeholder.
            WriteDocumentation(databasePackage.SchemaDocumentation, folderPath);
        }

        private void WriteScriptsFolder (ScriptsFolder scriptsFolder, string folderPath)
        {
            _fileSystem.WriteFilesToDisk(folderPath, scriptsFolder.Files);
        }

        private void WriteDocumentation (SchemaDocumentation schemaDocumentation, string folderPath)
        {
            // A null or empty documentation set writes nothing and creates no docs folder.
            if (schemaDocumentation == null || !schemaDocumentation.Files.Any())
            {
                // Documentation generation might have failed.  It's optional.
                return;
            }

            var docsFolderPath = Path.Combine(folderPath, BuildArtifactLayout.DatabaseFolder, BuildArtifactLayout.DocumentationFolder);
            _fileSystem.WriteFilesToDisk(docsFolderPath, schemaDocumentation.Files);
        }

        /// <summary>
        /// Writes a zero-byte "_._" file so an otherwise empty state folder survives packing as Tar
        /// or Zip.
        /// </summary>
        private void EmitIgnoredFile (string scriptsFolderDirectory)
        {
            // Tar/Zip will not pack an empty folder, so we have to put a placeholder file in
            // so that we can detect (and ignore) the lack of a state folder.
            var ignoredFileCopyPath = Path.Combine(scriptsFolderDirectory, "_._");

            // The directory must exist before the write, because nothing earlier creates it when
            // the package had no scripts.
            _fileSystem.CreateDirectory(path: scriptsFolderDirectory);

            _fileSystem.WriteAllBytes(path: ignoredFileCopyPath, bytes: new byte[] {});
        }
    }
}
