/*
 * Reads a build artifact back from a .nupkg or .zip file of the kind the exporter writes. Import
 * validates the path and picks a reader by extension. Each reader extracts the file into a
 * temporary folder, but they take metadata from different places: the NuGet package's own id,
 * version and description, or the BuildArtifact.json inside the zip. Both then call
 * CreateBuildArtifactFromFolder. It uses the db subfolders to decide whether the content is a
 * project-based artifact or a plain scripts package, and it builds the matching domain object
 * while the temporary folder still exists.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using ZalriLio.DLMAutomation.Compare.Documentation;
using ZalriLio.DLMAutomation.Compare.Domain.BuildArtifacts;
using ZalriLio.DLMAutomation.Compare.Domain.Projects;
using ZalriLio.DLMAutomation.Compare.Projects;
using ZalriLio.DLMAutomation.Compare.SchemaSources;
using ZalriLio.DLMAutomation.Shared;
using ZalriLio.DLMAutomation.Shared.Errors;
using ZalriLio.DLMAutomation.Shared.Extensions;
using ZalriLio.DLMAutomation.Shared.OS;
using ZalriLio.DLMAutomation.Shared.OS.Temp;
using ZalriLio.Shared.OSAbstractions.File;
using ZalriLio.Shared.OSAbstractions.Time;

namespace ZalriLio.DLMAutomation.Compare.BuildArtifacts
{
    internal class BuildArtifactImporter : IBuildArtifactImporter
    {
        private readonly IBuildArtifactMetadataSerializer _buildArtifactMetadataSerializer;
        private readonly IClock _clock;
        private readonly IFileSystem _fileSystem;
        private readonly IProjectFactory _projectFactory;
        private readonly ISchemaDocumentationFactory _schemaDocumentationFactory;
        private readonly ITemporaryFolderFactory _temporaryFolderFactory;
        private readonly IZipper _zipper;

        public BuildArtifactImporter(
            IFileSystem fileSystem,
            ITemporaryFolderFactory temporaryFolderFactory,
            IZipper zipper,
            IClock clock,
            ISchemaDocumentationFactory schemaDocumentationFactory,
            IProjectFactory projectFactory,
            IBuildArtifactMetadataSerializer buildArtifactMetadataSerializer
        )
        {
            Guard.ArgumentNotNull(fileSystem, "fileSystem");
            Guard.ArgumentNotNull(temporaryFolderFactory, "temporaryFolderFactory");
            Guard.ArgumentNotNull(zipper, "zipper");
            Guard.ArgumentNotNull(clock, "clock");

            _fileSystem = fileSystem;
            _temporaryFolderFactory = temporaryFolderFactory;
            _zipper = zipper;
            _clock = clock;
            _schemaDocumentationFactory = schemaDocumentationFactory;
            _projectFactory = projectFactory;
            _buildArtifactMetadataSerializer = buildArtifactMetadataSerializer;
        }

        /// <summary>
        /// Checks run in order. A directory path is refused first, then a missing file. The
        /// extension is then compared case-insensitively, so Package.NUPKG is read as NuGet. Any
        /// other extension, including none, is reported as an invalid build artifact.
        /// </summary>
        public IBuildArtifact Import(string packageFilePath)
        {
            Guard.ArgumentNotNull(packageFilePath, "packageFilePath");

            if (_fileSystem.DirectoryExists(packageFilePath))
                throw TerminatingException.New(CoreErrors.IsADirectoryNotAFile, null, packageFilePath, packageFilePath);

            if (!_fileSystem.FileExists(packageFilePath))
                throw TerminatingException.New(CoreErrors.PathNotFound, null, packageFilePath, packageFilePath);

            if (_fileSystem.GetExtension(packageFilePath).Equals(".nupkg", StringComparison.InvariantCultureIgnoreCase))
                return ImportNugetPackage(packageFilePath);

            if (_fileSystem.GetExtension(packageFilePath).Equals(".zip", StringComparison.InvariantCultureIgnoreCase))
                return ImportZipPackage(packageFilePath);

            throw TerminatingException.New(CoreErrors.InvalidBuildArtifact, null, packageFilePath, packageFilePath);
        }

        private IBuildArtifact ImportNugetPackage(string packageFilePath)
        {
            // Any failure opening the package is rewrapped as an InvalidNuGetPackage error, with
            // the original exception attached.
            global::NuGet.ZipPackage package;
            BuildArtifactMetadata metadata;
            try
            {
                package = new global::NuGet.ZipPackage(packageFilePath);
            }
            catch (Exception ex)
            {
                throw TerminatingException.New(CoreErrors.InvalidNuGetPackage, ex, packageFilePath, packageFilePath);
            }

            // Metadata comes from the package manifest, so a NuGet file needs no
            // BuildArtifact.json.
            metadata = new BuildArtifactMetadata(package.Id, package.Version.ToString(), package.Description);

            // Contents are extracted under the temporary folder root, so the db subfolders sit
            // where they would in an extracted zip. The artifact is built before the using block
            // ends and disposes the folder.
            using (var tempFolder = _temporaryFolderFactory.CreateFolder())
            {
                package.ExtractContents(new global::NuGet.PhysicalFileSystem(tempFolder.FullPath), ".");
                return CreateBuildArtifactFromFolder(packageFilePath, tempFolder, metadata);
            }
        }

        private IBuildArtifact ImportZipPackage(string packageFilePath)
        {
            using (var tempFolder = _temporaryFolderFactory.CreateFolder())
            {
                // The archive is expected to hold BuildArtifact.json at its root, as the exporter
                // writes it, and that file supplies the id, version and description.
                _zipper.ExtractToDirectory(packageFilePath, tempFolder.FullPath);
                var filePath = Path.Combine(tempFolder.FullPath, "BuildArtifact.json");
                var json = _fileSystem.ReadAllText(filePath, Encoding.UTF8);
                var metadata = _buildArtifactMetadataSerializer.Deserialize(json);

                return CreateBuildArtifactFromFolder(packageFilePath, tempFolder, metadata);
            }
        }

        /// <summary>
        /// All five paths are fixed subfolders of db under the extraction root. A project folder
        /// wins over a state folder when both exist. With neither, the file is rejected as an
        /// invalid build artifact.
        /// </summary>
        private IBuildArtifact CreateBuildArtifactFromFolder(string packageFilePath, ITemporaryFolder tempFolder, BuildArtifactMetadata metadata)
        {
            var dbStateDirectory = Path.Combine(tempFolder.FullPath, "db", "state");
            var dbDocsDirectory = Path.Combine(tempFolder.FullPath, "db", "docs");
            var dbProjectDirectory = Path.Combine(tempFolder.FullPath, "db", "project");
            var dbOutputDirectory = Path.Combine(tempFolder.FullPath, "db", "output");
            var dbDependenciesDirectory = Path.Combine(tempFolder.FullPath, "db", "dependencies");

            if (_fileSystem.DirectoryExists(dbProjectDirectory))
            {
                return CreateZalrilioDatabaseBuildArtifact(dbProjectDirectory, dbDocsDirectory, dbOutputDirectory, dbDependenciesDirectory, metadata);
            }

            if (_fileSystem.DirectoryExists(dbStateDirectory))
            {
                return CreateDatabasePackage(dbStateDirectory, dbDocsDirectory, metadata, packageFilePath);
            }

            throw TerminatingException.New(CoreErrors.InvalidBuildArtifact, null, packageFilePath, packageFilePath);
        }

        private IBuildArtifact CreateDatabasePackage(string dbStateDirectory, string dbDocsDirectory, BuildArtifactMetadata metadata, string packageFilePath)
        {
            // Script files are read from the state folder right here, with the package file
            // recorded as their source and the clock's local time passed along.
            var scriptsFolder = new ScriptsFolder(_fileSystem.GetFilesFromDisk(dbStateDirectory), SchemaSourceDescription.ForPackageFile(packageFilePath), _clock.GetLocalTime());
            var schemaDocumentation = _schemaDocumentationFactory.Create(dbDocsDirectory);

            // The package itself gets the generic database-package source description, which
            // differs from the package-file source given to its scripts folder.
            return new DatabasePackage(metadata, scriptsFolder, SchemaSourceDescription.ForDatabasePackage(), schemaDocumentation);
        }

        private IBuildArtifact CreateZalrilioDatabaseBuildArtifact(string dbProjectDirectory, string dbDocsDirectory, string dbOutputDirectory, string dbDependenciesDirectory, BuildArtifactMetadata metadata)
        {
            var schemaDocumentation = _schemaDocumentationFactory.Create(dbDocsDirectory);
            // Documentation is built from the docs folder and the project from the project folder
            // before the optional parts are looked up.
            var project = _projectFactory.CreateZalrilioDatabaseProject(dbProjectDirectory);
            byte[] snapshotBytes = null;
            string packageScript = null;
            // Dependencies, snapshot bytes and the package script stay null when their folders are
            // absent, so an artifact can be built from a project folder alone.
            var fileDependencies = default(System.Collections.Generic.IReadOnlyDictionary<string, byte[]>);
            if (_fileSystem.DirectoryExists(dbDependenciesDirectory))
            {
                fileDependencies = _fileSystem.GetFilesFromDisk(dbDependenciesDirectory);
            }

            if (_fileSystem.DirectoryExists(dbOutputDirectory))
            {
                var outputDirectoryFileContents = _fileSystem.GetFilesFromDisk(dbOutputDirectory);
                // Entries are matched by exact key. A missing snapshot leaves snapshotBytes null,
                // because SingleOrDefault returns the default key-value pair, whose Value is null.
                snapshotBytes = outputDirectoryFileContents.SingleOrDefault(x => x.Key == "SnapshotPackageBytes.bin").Value;
                var packageScriptBytes = outputDirectoryFileContents.SingleOrDefault(x => x.Key == "PackageScript.sql").Value;

                packageScript = Encoding.UTF8.GetString(packageScriptBytes);
            }

            return new ZalrilioDatabaseBuildArtifact(metadata, project, packageScript, snapshotBytes, fileDependencies, schemaDocumentation);
        }
    }
}
