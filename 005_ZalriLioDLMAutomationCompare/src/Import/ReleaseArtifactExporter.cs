/*
 * Writes a release artifact out either as a folder or as a zip file, choosing from the requested
 * format and the target path's extension. Export settles the format, then handles anything already
 * at the path: it deletes it when Force is set and throws otherwise. It then calls ExportToZipFile
 * or ExportToFolder. A zip is built by exporting to a temporary folder first and compressing that
 * folder into the target file. ExportToFolder picks the exporter that matches the artifact's
 * runtime type, so both release kinds share the same path checks and zipping.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using ZalriLio.DLMAutomation.Compare.Domain.ReleaseArtifacts;
using ZalriLio.DLMAutomation.Shared;
using ZalriLio.DLMAutomation.Shared.OS;
using ZalriLio.DLMAutomation.Shared.Logging;
using ZalriLio.DLMAutomation.Shared.Errors;
using ZalriLio.DLMAutomation.Shared.OS.Temp;
using ZalriLio.Shared.OSAbstractions.File;

namespace ZalriLio.DLMAutomation.Compare.Import
{
    /// <summary>
    /// Exports release artifacts to folders and zip files.
    /// </summary>
    internal class ReleaseArtifactExporter : IReleaseArtifactExporter
    {
        private readonly IFileSystem _fileSystem;
        private readonly ITemporaryFolderFactory _temporaryFolderFactory;
        private readonly IZipper _zipper;
        private readonly ILog _log;
        /// <summary>
        /// Per-kind exporters that ExportToFolder dispatches to; each is handed the destination
        /// folder and the typed artifact.
        /// </summary>
        private readonly DatabaseReleaseExporter _databaseReleaseExporter;
        private readonly ZalrilioDatabaseReleaseArtifactExporter _zalrilioDatabaseReleaseArtifactExporter;

        public ReleaseArtifactExporter(IFileSystem fileSystem, ITemporaryFolderFactory temporaryFolderFactory, IZipper zipper, ILog log,DatabaseReleaseExporter databaseReleaseExporter, ZalrilioDatabaseReleaseArtifactExporter zalrilioDatabaseReleaseArtifactExporter)
        {
            Guard.ArgumentNotNull(fileSystem, nameof(fileSystem));
            Guard.ArgumentNotNull(temporaryFolderFactory, nameof(temporaryFolderFactory));
            Guard.ArgumentNotNull(zipper, nameof(zipper));
            Guard.ArgumentNotNull(log, nameof(log));

            _fileSystem = fileSystem;
            _temporaryFolderFactory = temporaryFolderFactory;
            _zipper = zipper;
            _log = log;
            _databaseReleaseExporter = databaseReleaseExporter;
            _zalrilioDatabaseReleaseArtifactExporter = zalrilioDatabaseReleaseArtifactExporter;
        }

        public void Export(
             IReleaseArtifact releaseArtifact,
             ExportReleaseArtifactParameters exportReleaseArtifactParameters)
        {
            Guard.ArgumentNotNull(exportReleaseArtifactParameters.Path, "path");
            Guard.ArgumentNotNull(releaseArtifact, nameof(releaseArtifact));
            Guard.ArgumentNotNull(exportReleaseArtifactParameters.CheckForAbort, "checkForAbort");

            // The extension test ignores case and culture, so 'out.ZIP' counts as a zip path,
            // while 'out.zip.bak' (extension '.bak') or a path with no extension does not.
            var isZipFileExtension = ".zip".Equals(Path.GetExtension(exportReleaseArtifactParameters.Path), StringComparison.InvariantCultureIgnoreCase);

            //User explicitly says to output as Zip.
            if (exportReleaseArtifactParameters.Format == OutputFormat.Zip || (exportReleaseArtifactParameters.Format == OutputFormat.Default && isZipFileExtension))
            {
                // Zip output is chosen when Format is Zip, whatever the extension, or when Format
                // is Default and the path ends in .zip; e.g. Default with 'release.zip' lands
                // here, while Default with 'release' goes to the folder branch.
                _log.Info($"Exporting database deployment resources to file '{exportReleaseArtifactParameters.Path}'.");

                // Anything already at the target path blocks the export unless Force is set, in
                // which case it is deleted first; a directory with the zip's name is removed
                // recursively, contents and all.
                if (_fileSystem.FileExists(exportReleaseArtifactParameters.Path))
                {
                    if (!exportReleaseArtifactParameters.Force)
                    {
                        throw TerminatingException.New(CoreErrors.FileAlreadyExists, null, releaseArtifact, exportReleaseArtifactParameters.Path);
                    }
                    _fileSystem.DeleteFile(exportReleaseArtifactParameters.Path);
                }

                if (_fileSystem.DirectoryExists(exportReleaseArtifactParameters.Path))
                {
                    if (!exportReleaseArtifactParameters.Force)
                    {
                        throw TerminatingException.New(CoreErrors.DirectoryWithSameNameAsFileAlreadyExists, null, releaseArtifact, exportReleaseArtifactParameters.Path);
                    }
                    _fileSystem.DeleteDirectory(exportReleaseArtifactParameters.Path, recursive: true);
                }

                ExportToZipFile(releaseArtifact, exportReleaseArtifactParameters.Path, exportReleaseArtifactParameters.CheckForAbort);
                return;
            }

            //We export as a folder if the user has explicitly indicated that, or if they haven't stated a format, and haven't provided a file.
            //(if they've provided a file, it's ambiguous and confusing).
            if (exportReleaseArtifactParameters.Format == OutputFormat.Folder || ((exportReleaseArtifactParameters.Format == OutputFormat.Default) && (isZipFileExtension == false)))
            {
                // Folder output is taken when Format is Folder, or when Format is Default and the
                // path lacks a .zip extension.
                _log.Info($"Exporting database deployment resources to folder '{exportReleaseArtifactParameters.Path}'.");

                if (_fileSystem.FileExists(exportReleaseArtifactParameters.Path))
                {
                    if (!exportReleaseArtifactParameters.Force)
                    {
                        throw TerminatingException.New(CoreErrors.FileWithSameNameAsDirectoryAlreadyExists, null, releaseArtifact, exportReleaseArtifactParameters.Path);
                    }
                    _fileSystem.DeleteFile(exportReleaseArtifactParameters.Path);
                }

                // An existing empty directory is reused as is; a non-empty one raises
                // DirectoryNotEmpty unless Force is set, in which case it is deleted recursively
                // before ExportToFolder writes into that path.
                if(!_fileSystem.DirectoryIsAbsentOrEmpty(exportReleaseArtifactParameters.Path))
                {
                    if(!exportReleaseArtifactParameters.Force)
                    {
                        throw TerminatingException.New(CoreErrors.DirectoryNotEmpty, null, releaseArtifact, exportReleaseArtifactParameters.Path);
                    }

                    _fileSystem.DeleteDirectory(exportReleaseArtifactParameters.Path, recursive: true);
                }

                ExportToFolder(releaseArtifact, exportReleaseArtifactParameters.Path);
                return;
            }

            // Reached only for a Format value other than Zip, Folder or Default, since those three
            // are each claimed by one of the branches above.
            throw new NotSupportedException($"Unsupported output format: Format = '{exportReleaseArtifactParameters.Format}', Path = '{exportReleaseArtifactParameters.Path}'");
        }

        private void ExportToZipFile(IReleaseArtifact releaseArtifact, string outputZipFile, Action checkForAbort)
        {
            // The artifact is first exported to a temporary folder, so the target zip is only
            // created once the folder export has finished; the abort check runs after that export
            // and before compression starts.
            using (var temporaryFolder = _temporaryFolderFactory.CreateFolder())
            {
                var exportedFolder = temporaryFolder.FullPath;
                ExportToFolder(releaseArtifact, exportedFolder);
                checkForAbort();
                // The zip's parent directory is created in case it doesn't exist yet, and entries
                // are stored relative to the temporary folder (no base directory) with UTF-8 entry
                // names.
                _fileSystem.CreateDirectory(Path.GetDirectoryName(outputZipFile));
                _zipper.CreateFromDirectory(exportedFolder, outputZipFile, CompressionLevel.Optimal, includeBaseDirectory: false, entryNameEncoding: new UTF8Encoding(false));
            }
        }

        private void ExportToFolder(IReleaseArtifact releaseArtifact, string outputFolder)
        {
            // Dispatch on runtime type: any other IReleaseArtifact implementation raises
            // ProjectTypeNotSupported, naming the operation 'Export' and the artifact's type name.
            if(releaseArtifact is DatabaseRelease databaseRelease)
                _databaseReleaseExporter.ExportDatabaseRelease(outputFolder, databaseRelease);
            else if (releaseArtifact is ZalrilioDatabaseReleaseArtifact zalrilioDatabaseRelease)
                _zalrilioDatabaseReleaseArtifactExporter.Export(outputFolder, zalrilioDatabaseRelease);
            else
                throw TerminatingException.New(CoreErrors.ProjectTypeNotSupported, null, releaseArtifact, "Export", releaseArtifact.GetType().ToString());
        }
    }
}
