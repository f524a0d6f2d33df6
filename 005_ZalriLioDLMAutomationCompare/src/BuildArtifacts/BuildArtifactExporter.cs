/*
 * Exports a build artifact to a single file in an output directory, either as a zip archive or as
 * a NuGet package. Export first lays the artifact out in a temporary folder through the folder
 * exporter, then packs that folder. For zip it adds a BuildArtifact.json metadata file and zips
 * the folder. For NuGet it hands the folder to the package creator, and the id, version and
 * description travel inside the package itself. Both paths check the target file through
 * HandleOverwrite before writing, and both return the full path of the written file.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using ZalriLio.DLMAutomation.Compare.BuildArtifacts.Folder;
using ZalriLio.DLMAutomation.Compare.BuildArtifacts.NuGet;
using ZalriLio.DLMAutomation.Compare.Domain.BuildArtifacts;
using ZalriLio.DLMAutomation.Shared;
using ZalriLio.DLMAutomation.Shared.Errors;
using ZalriLio.DLMAutomation.Shared.OS;
using ZalriLio.DLMAutomation.Shared.OS.Temp;
using ZalriLio.Shared.OSAbstractions.File;
using ZalriLio.Shared.OSAbstractions.Time;

namespace ZalriLio.DLMAutomation.Compare.BuildArtifacts
{
    internal class BuildArtifactExporter : IBuildArtifactExporter
    {
        private readonly IFileSystem _fileSystem;
        private readonly INuGetPackageCreator _nuGetPackageCreator;
        private readonly ITemporaryFolderFactory _temporaryFolderFactory;
        private readonly IBuildArtifactToFolderExporter _buildArtifactToFolderExporter;
        private readonly IZipper _zipper;
        private readonly IBuildArtifactMetadataSerializer _buildArtifactMetadataSerializer;
        private readonly IClock _clock;

        public BuildArtifactExporter(
            IFileSystem fileSystem,
            INuGetPackageCreator nuGetPackageCreator,
            ITemporaryFolderFactory temporaryFolderFactory,
            IBuildArtifactToFolderExporter buildArtifactToFolderExporter,
            IZipper zipper,
            IBuildArtifactMetadataSerializer buildArtifactMetadataSerializer,
            IClock clock
        )
        {
            _fileSystem = fileSystem;
            _nuGetPackageCreator = nuGetPackageCreator;
            _temporaryFolderFactory = temporaryFolderFactory;
            _buildArtifactToFolderExporter = buildArtifactToFolderExporter;
            _zipper = zipper;
            _buildArtifactMetadataSerializer = buildArtifactMetadataSerializer;
            _clock = clock;
        }

        /// <summary>
        /// Returns the path of the created file. The abort callback is invoked once, before any
        /// directory or file work, so a cancel only takes effect up to that point. The output
        /// directory is created when absent, so a fresh path works.
        /// </summary>
        public string Export(string outputDirectory, IBuildArtifact buildArtifact, bool force, BuildArtifactOutputFormat outputFormat, Action checkForAbort)
        {
            Guard.ArgumentNotNull(outputDirectory, "outputDirectory");
            Guard.ArgumentNotNull(buildArtifact, "buildArtifact");
            Guard.ArgumentNotNull(checkForAbort, "checkForAbort");

            checkForAbort();

            if (!_fileSystem.DirectoryExists(outputDirectory))
                _fileSystem.CreateDirectory(outputDirectory);

            // The temporary folder lives only for this block, so packing must finish inside it;
            // each return statement computes its path before the folder is disposed.
            using (var folder = _temporaryFolderFactory.CreateFolder())
            {
                _buildArtifactToFolderExporter.Export(buildArtifact, folder.FullPath);

                // Any format other than Zip falls through to the NuGet branch.
                if (outputFormat == BuildArtifactOutputFormat.Zip)
                {
                    // Metadata is written into the staging folder before zipping so that it ends
                    // up inside the archive; the importer reads it back from the root of the
                    // extracted archive.
                    WriteBuildArtifactMetadata(buildArtifact, folder.FullPath);
                    return ExportAsZipFromFolder(folder.FullPath, outputDirectory, buildArtifact.Id, force);
                }
                else
                {
                    return ExportAsNuGetFromFolder(folder.FullPath, outputDirectory, buildArtifact.Id, buildArtifact.Version, buildArtifact.PackageDescription, force);
                }
            }
        }

        private void WriteBuildArtifactMetadata(IBuildArtifact buildArtifact, string path)
        {
            var description = buildArtifact.PackageDescription;
            // A blank or whitespace description is replaced by a sentence stamped with the clock's
            // UTC time, the same default the NuGet builder provider applies.
            if (string.IsNullOrWhiteSpace(description))
            {
                description = $"Database package created at {_clock.GetUtcTime()}";
            }
            var buildArtifactMetadata = new BuildArtifactMetadata(buildArtifact.Id, buildArtifact.Version, description);

            var json = _buildArtifactMetadataSerializer.Serialize(buildArtifactMetadata);
            _fileSystem.WriteAllText(Path.Combine(path, "BuildArtifact.json"), json, Encoding.UTF8);
        }

        private string ExportAsZipFromFolder(string sourceFolder, string outputDirectory, string id, bool overwrite)
        {
            // The zip name uses only the id, e.g. id MyDb gives MyDb.zip, so exporting another
            // version of the same id into the same directory meets the existing file and needs
            // force.
            var fileName = $"{id}.zip";
            var path = Path.Combine(outputDirectory, fileName);

            HandleOverwrite(overwrite, path);

            _zipper.CreateFromDirectory(sourceFolder, path, CompressionLevel.Optimal, false, Encoding.UTF8);

            return path;
        }

        private string ExportAsNuGetFromFolder(string sourceFolder, string outputDirectory, string id, string version, string packageDescription, bool overwrite)
        {
            // The name joins id and version, e.g. id MyDb and version 1.2.0 give MyDb.1.2.0.nupkg.
            var fileName = $"{id}.{version}.nupkg";
            var path = Path.Combine(outputDirectory, fileName);

            HandleOverwrite(overwrite, path);

            // CreateNew fails if the file exists, which is why HandleOverwrite must run first; the
            // whole package is built in memory and then copied into the file.
            using (var outputFileStream = _fileSystem.Open(path, FileMode.CreateNew, FileAccess.Write, FileShare.None))
            using (var memoryStream = new MemoryStream(_nuGetPackageCreator.CreateFromFolder(sourceFolder, id, version, packageDescription).Contents))
                memoryStream.CopyTo(outputFileStream);

            return path;
        }

        /// <summary>
        /// With force, an existing target is deleted; without it, an existing target stops the
        /// export with a FileAlreadyExists error carrying the path. A target that does not exist
        /// passes through untouched.
        /// </summary>
        private void HandleOverwrite(bool overwrite, string filePath)
        {
            if (_fileSystem.FileExists(filePath))
            {
                if (overwrite)
                {
                    _fileSystem.DeleteFile(filePath);
                }
                else
                {
                    throw TerminatingException.New(CoreErrors.FileAlreadyExists, null, filePath, filePath);
                }
            }
        }
    }
}
