/*
 * Finds the filter file for a compare, either at a path the caller gives or inside the schema
 * source being compared. SelectFilter drives the work. It asks GetFilterFromSchemaSource, which
 * dispatches through a SchemaSourceVisitor to one handler per kind of source, and it reads the
 * explicit file through GetFilterFromFile. A filter file the caller names must exist, or a
 * terminating error is raised, while the shown source handlers return null when no filter is
 * present. When both filters exist, the explicit one wins and a warning is logged.
 */
using System.IO;
using ZalriLio.DLMAutomation.Compare.Domain;
using ZalriLio.DLMAutomation.Compare.Domain.BuildArtifacts;
using ZalriLio.DLMAutomation.Compare.Domain.Projects;
using ZalriLio.DLMAutomation.Compare.Import;
using ZalriLio.DLMAutomation.Compare.SchemaSources;
using ZalriLio.DLMAutomation.Shared;
using ZalriLio.DLMAutomation.Shared.Errors;
using ZalriLio.DLMAutomation.Shared.Logging;
using ZalriLio.DLMAutomation.Shared.OS;
using ZalriLio.DLMAutomation.Shared.OS.Temp;
using ZalriLio.Shared.OSAbstractions.File;

namespace ZalriLio.DLMAutomation.Compare.Filters
{
    internal class FilterProvider : IFilterProvider
    {
        /// <summary>
        /// Format strings for Filter descriptions: {0} takes the source's own description for a
        /// filter found in a source, or the file path for a filter named directly; these
        /// descriptions end up in SelectFilter's log messages.
        /// </summary>
        internal const string FilterDescription = "filter in {0}";
        internal const string FilterFileDescription = "filter file '{0}'";

        private readonly IFileSystem _fileSystem;
        private readonly ITemporaryFolderFactory _temporaryFolderFactory;
        private readonly IZipper _zipper;
        private readonly ILog _log;

        public FilterProvider(IFileSystem fileSystem, ITemporaryFolderFactory temporaryFolderFactory, IZipper zipper, ILog log)
        {
            Guard.ArgumentNotNull(fileSystem, nameof(fileSystem));
            Guard.ArgumentNotNull(temporaryFolderFactory, nameof(temporaryFolderFactory));
            Guard.ArgumentNotNull(zipper, nameof(zipper));

            _fileSystem = fileSystem;
            _temporaryFolderFactory = temporaryFolderFactory;
            _zipper = zipper;
            _log = log;
        }

        /// <summary>
        /// Entry point for a filter path given by the caller: a blank path gives null, but a
        /// non-blank path that doesn't exist raises PathNotFound because failIfNotFound is true.
        /// </summary>
        internal Filter GetFilterFromFile(string filterFilePath)
        {
            return GetFilterFromFile(filterFilePath, string.Format(FilterFileDescription, filterFilePath), true);
        }

        /// <summary>
        /// Shared reader for every file-based filter: null, empty or whitespace paths return null
        /// before the file system is touched, and an existing file is read whole into bytes and
        /// wrapped with the given description.
        /// </summary>
        private Filter GetFilterFromFile(string filterFilePath, string description, bool failIfNotFound)
        {
            if (string.IsNullOrWhiteSpace(filterFilePath))
                return null;

            if (!_fileSystem.FileExists(filterFilePath))
            {
                if (failIfNotFound)
                    throw TerminatingException.New(CoreErrors.PathNotFound, null, filterFilePath, filterFilePath);

                return null;
            }

            return new Filter(_fileSystem.ReadAllBytes(filterFilePath), description);
        }

        public Filter GetFilterFromSchemaSource(ISchemaSource schemaSource)
        {
            // Handlers are passed in the visitor's constructor order; database connections give
            // null, and a database package hands the same visitor to its AcceptToProxy, so the
            // result there depends on what that call visits.
            var schemaSourceVisitor = new SchemaSourceVisitor<Filter>(
                databaseConnection => null,
                FilterFromScriptsFolder,
                FilterFromScriptsFolderPath,
                FilterFromPackageFilePath,
                (dbPackage, visitor) => dbPackage.AcceptToProxy(visitor));

            return schemaSourceVisitor.Visit(schemaSource);
        }

        private Filter FilterFromScriptsFolderPath(ScriptsFolderPath scriptsFolderPath)
        {
            // Looks for the filter at the root of the scripts folder, e.g. 'C:\db' gives
            // 'C:\db\Filter.scpf'; a missing file yields null here rather than an error.
            var filterFilePath = Path.Combine(scriptsFolderPath.Path,ReleaseArtifactLayout.FilterFilename);
            return GetFilterFromFile(filterFilePath, string.Format(FilterDescription, scriptsFolderPath.Description), false);
        }

        private Filter FilterFromPackageFilePath(PackageFilePath packageFilePath)
        {
            // The package is extracted into a temporary folder, and the filter bytes are read
            // before the using block disposes that folder, so the returned Filter holds its own
            // copy of the data.
            using (var temporaryFolder = _temporaryFolderFactory.CreateFolder())
            {
                _zipper.ExtractToDirectory(packageFilePath.Path, temporaryFolder.FullPath);

                // Inside a package the filter sits at db/state/Filter.scpf relative to the archive
                // root.
                var filterFilePath = Path.Combine(temporaryFolder.FullPath, "db", "state", ReleaseArtifactLayout.FilterFilename);
                return GetFilterFromFile(filterFilePath, string.Format(FilterDescription, packageFilePath.Description), false);
            }
        }

        private static Filter FilterFromScriptsFolder(ScriptsFolder scriptsFolder)
        {
            var filterFilename = ReleaseArtifactLayout.FilterFilename;
            // An in-memory scripts folder already holds file contents keyed by file name, so this
            // is a dictionary lookup on 'Filter.scpf' with no file system access.
            if (scriptsFolder.Files.ContainsKey(filterFilename))
                return new Filter(scriptsFolder.Files[filterFilename], string.Format(FilterDescription, scriptsFolder.Description));
            
            return null;
        }

        public Filter SelectFilter(ISchemaSource sourceSchema, string explicitFilterFilePath)
        {
            // Both lookups run even when an explicit path is given, so a missing explicit file
            // still throws, and the source's filter is known for the override warning below.
            var filterFromSourceSchema = GetFilterFromSchemaSource(sourceSchema);
            var explicitFilter = GetFilterFromFile(explicitFilterFilePath);

            var appliedFilter = explicitFilter ?? filterFromSourceSchema;

            if (appliedFilter != null)
            {
                _log.Verbose($"Using {appliedFilter.Description}");
            }

            // Warns only when an explicit filter actually replaces one found in the source.
            if (explicitFilter != null && filterFromSourceSchema != null)
            {
                _log.Warning($"{explicitFilter.Description} specified by the FilterPath parameter is overriding the {filterFromSourceSchema.Description} in the source.");
            }

            return appliedFilter;
        }
    }
}
