/*
 * Turns any kind of schema source into an in-memory ScriptsFolder, which holds a map of file paths
 * to contents plus a description and the local time it was made. A visitor picks the handler for
 * the source type. A database is scripted into a temporary folder by the compare runner,
 * optionally given static data by the data compare runner, and then read back from disk. A package
 * is unzipped and its db/state subfolder read. Existing ScriptsFolder objects pass through
 * untouched.
 */
using System.Collections.Generic;
using System.Linq;
using ZalriLio.DLMAutomation.Compare.Domain.BuildArtifacts;
using ZalriLio.DLMAutomation.Compare.Domain.Projects;
using ZalriLio.DLMAutomation.Compare.ZalrilioTools;
using ZalriLio.DLMAutomation.Compare.SchemaSources;
using ZalriLio.DLMAutomation.Compare.SqlDataCompare;
using ZalriLio.DLMAutomation.Shared;
using ZalriLio.DLMAutomation.Shared.Logging;
using ZalriLio.DLMAutomation.Shared.OS;
using ZalriLio.DLMAutomation.Shared.OS.Temp;
using ZalriLio.Shared.OSAbstractions.File;
using ZalriLio.Shared.OSAbstractions.Time;
using System.IO;
using ZalriLio.DLMAutomation.Shared.Extensions;

namespace ZalriLio.DLMAutomation.Compare.Compare
{
    internal class ScriptsFolderGenerator : IScriptsFolderGenerator
    {
        private readonly ITemporaryFileFactory _temporaryFileFactory;
        private readonly ICompareRunner _compareRunner;
        private readonly IDataCompareRunner _dataCompareRunner;
        private readonly IClock _clock;
        private readonly ILog _log;
        private readonly ITemporaryFolderFactory _temporaryFolderFactory;
        private readonly IFileSystem _fileSystem;
        private readonly IZipper _zipper;
        private readonly IStaticDataTableNameProvider _staticDataTableNameProvider;

        public ScriptsFolderGenerator(ITemporaryFileFactory temporaryFileFactory, ICompareRunner compareRunner, IDataCompareRunner dataCompareRunner, IClock clock, ILog log, ITemporaryFolderFactory temporaryFolderFactory, IFileSystem fileSystem, IZipper zipper, IStaticDataTableNameProvider staticDataTableNameProvider)
        {
            Guard.ArgumentNotNull(temporaryFileFactory, "temporaryFileFactory");
            Guard.ArgumentNotNull(compareRunner, "compareRunner");
            Guard.ArgumentNotNull(dataCompareRunner, "dataCompareRunner");
            Guard.ArgumentNotNull(clock, "clock");
            Guard.ArgumentNotNull(log, "log");
            Guard.ArgumentNotNull(temporaryFolderFactory, "temporaryFolderFactory");
            Guard.ArgumentNotNull(fileSystem, "fileSystem");
            Guard.ArgumentNotNull(zipper, "zipper");
            Guard.ArgumentNotNull(staticDataTableNameProvider, "StaticDataTableNameProvider");

            _temporaryFileFactory = temporaryFileFactory;
            _compareRunner = compareRunner;
            _dataCompareRunner = dataCompareRunner;
            _clock = clock;
            _log = log;
            _temporaryFolderFactory = temporaryFolderFactory;
            _fileSystem = fileSystem;
            _zipper = zipper;
            _staticDataTableNameProvider = staticDataTableNameProvider;
        }

        public ScriptsFolder MakeScriptsFolderFromSchemaSource(ISchemaSource schemaSource, bool ignoreStaticData, IEnumerable<string> tableNames, bool ignoreParserErrors)
        {
            // Only the database handler needs the static-data flags and tableNames, so it is a
            // lambda closing over them; the last handler passes the visitor it receives to
            // dbPackage.AcceptToProxy.
            var visitor = new SchemaSourceVisitor<ScriptsFolder>(databaseConnection => MakeScriptsFolderFromDatabase(databaseConnection, ignoreStaticData, tableNames, ignoreParserErrors),
                                                        MakeScriptsFolderFromScriptsFolder,
                                                        MakeScriptsFolderFromScriptsFolderPath,
                                                        MakeScriptsFolderFromPackage,
                                                        (dbPackage, visitor2) => dbPackage.AcceptToProxy(visitor2)
                                                        );

            return visitor.Visit(schemaSource);
        }

        private ScriptsFolder MakeScriptsFolderFromDatabase(DatabaseConnection databaseConnection, bool ignoreStaticData, IEnumerable<string> tableNames, bool ignoreParserErrors)
        {
            Guard.ArgumentNotNull(databaseConnection, "databaseConnection");
            Guard.ArgumentNotNull(_temporaryFileFactory, "temporaryFileFactory");
            Guard.ArgumentNotNull(_compareRunner, "compareRunner");
            Guard.ArgumentNotNull(_clock, "clock");
            Guard.ArgumentNotNull(_log, "log");

            _log.Info($"Making a scripts folder of database '{databaseConnection.Database}' on server '{databaseConnection.ServerInstance}'.");

            // Static data is handled only when not ignored and at least one table is named; an
            // empty list skips both the data sync and the empty-file padding, and a null
            // tableNames throws from Any.
            var includeStaticData = !ignoreStaticData && tableNames.Any();
            using (var tempFolder = _temporaryFolderFactory.CreateFolder())
            {
                // make a scripts folder from the database.
                var compareArguments = CompareArgumentsBuilder.MakeScriptsFolder(tempFolder.FullPath, ignoreParserErrors)
                                                              .AppendDatabaseArguments(databaseConnection, ArgumentType.SingleSource);
                // The database is the single source and the temp folder the destination; the
                // schema result is handled before any data is added.
                _compareRunner.RunCompare(compareArguments.ToGuardedString(), _log).HandleSQLCompareResult(_log, databaseConnection);

                if (includeStaticData)
                {
                    //static data sync into the scripts folder
                    var dataCompareArguments = DataCompareArgumentsBuilder.SyncStaticDataIntoScriptsFolder(tempFolder.FullPath, databaseConnection, tableNames, ignoreParserErrors);
                    // Writes into the same temp folder the schema was scripted into, after that
                    // step has finished.
                    _dataCompareRunner.RunDataCompare(dataCompareArguments, _log)
                                      .HandleSQLDataCompareResult(_log, databaseConnection);
                }

                // Read while still inside the using block, so the contents are in memory before
                // the temporary folder is disposed.
                var files = _fileSystem.GetFilesFromDisk(tempFolder.FullPath);
                if (includeStaticData)
                {
                    // Padding applies only when static data was requested, so each named table's
                    // expected file gets an entry even when none exists on disk.
                    files = AddEmptyFilesForEmptyStaticTables(files, tableNames);
                }

                return new ScriptsFolder(files, databaseConnection.Description, _clock.GetLocalTime());
            }
        }

        private IReadOnlyDictionary<string, byte[]> AddEmptyFilesForEmptyStaticTables(IReadOnlyDictionary<string, byte[]> files, IEnumerable<string> staticDataTableNames)
        {
            // The provider turns the table names, given the current files, into the expected
            // static data file paths.
            var relativePathedFiles = _staticDataTableNameProvider.GetStaticDataFilePathsFromTableNames(files, staticDataTableNames);
            // Expected paths already present are skipped; with expected paths P1 and P2 and files
            // holding only P1, one new entry P2 with a zero-length byte array results.
            var emptyFiles = relativePathedFiles.Where(staticPath => !files.ContainsKey(staticPath)).Select(staticPath => new KeyValuePair<string, byte[]>(staticPath, new byte[] { }));

            // Because emptyFiles holds only keys missing from files, the union adds new keys
            // without replacing any existing content.
            return emptyFiles.Union(files).ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
        }

        private ScriptsFolder MakeScriptsFolderFromScriptsFolder(ScriptsFolder scriptsFolder)
        {
            // Already in memory, so the same instance comes back with its original description and
            // timestamp.
            return scriptsFolder;
        }

        private ScriptsFolder MakeScriptsFolderFromScriptsFolderPath(ScriptsFolderPath scriptsFolderPath)
        {
            // Files are read from disk at call time and stamped with the current local time.
            return new ScriptsFolder(_fileSystem.GetFilesFromDisk(scriptsFolderPath.Path), scriptsFolderPath.Description, _clock.GetLocalTime());
        }

        private ScriptsFolder MakeScriptsFolderFromPackage(PackageFilePath packageFilePath)
        {
            Guard.ArgumentNotNull(packageFilePath, "packageFilePath");
            _log.Info($"Unpacking '{packageFilePath.Description}' into scripts folder.");
            using (var tempFolder = _temporaryFolderFactory.CreateFolder())
            {
                var packageFullPath = packageFilePath.Path;
                _zipper.ExtractToDirectory(packageFullPath, tempFolder.FullPath);
                var scriptsFolderPath = Path.Combine(tempFolder.FullPath, "db", "state");
                // Files come only from the extracted db/state subfolder and are read before the
                // extraction folder is disposed; the package's own description is kept.
                return new ScriptsFolder(_fileSystem.GetFilesFromDisk(scriptsFolderPath), packageFilePath.Description, _clock.GetLocalTime());
            }
        }
    }
}
