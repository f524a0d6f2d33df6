/*
 * Decides whether two schema sources match by building a command-line argument string and handing
 * it to a compare runner, or to a data compare runner for static data between two databases. Each
 * check runs one comparison and passes the result to its Handle method along with the target
 * connection or folder path. It then returns the result's AreDatabasesIdentical flag. The package
 * check unzips into a temporary folder and reuses the folder-to-folder check on its db/state
 * subfolder. No state is kept between calls, because every field is a dependency set once in the
 * constructor.
 */
using System.Collections.Generic;
using System.IO;
using ZalriLio.DLMAutomation.Compare.ZalrilioTools;
using ZalriLio.DLMAutomation.Compare.SchemaSources;
using ZalriLio.DLMAutomation.Compare.SqlDataCompare;
using ZalriLio.DLMAutomation.Shared;
using ZalriLio.DLMAutomation.Shared.Logging;
using ZalriLio.DLMAutomation.Shared.OS;
using ZalriLio.DLMAutomation.Shared.OS.Temp;

namespace ZalriLio.DLMAutomation.Compare.Compare
{
    internal class SchemaEqualityChecker : ISchemaEqualityChecker
    {
        private readonly ICompareRunner _compareRunner;
        private readonly IDataCompareRunner _dataCompareRunner;
        private readonly ILog _log;
        private readonly ITemporaryFolderFactory _temporaryFolderFactory;
        private readonly IZipper _zipper;

        public SchemaEqualityChecker(ICompareRunner compareRunner, IDataCompareRunner dataCompareRunner, ILog log, ITemporaryFolderFactory temporaryFolderFactory, IZipper zipper)
        {
            Guard.ArgumentNotNull(compareRunner, "compareRunner");
            Guard.ArgumentNotNull(dataCompareRunner, "dataCompareRunner");
            Guard.ArgumentNotNull(log, "log");
            Guard.ArgumentNotNull(temporaryFolderFactory, "temporaryFolderFactory");
            Guard.ArgumentNotNull(zipper, "zipper");

            _compareRunner = compareRunner;
            _dataCompareRunner = dataCompareRunner;
            _log = log;
            _temporaryFolderFactory = temporaryFolderFactory;
            _zipper = zipper;
        }

        /// <summary>
        /// The reference scripts folder is always the Source side and the live database the Target
        /// side; includeStaticData and ignoreAdditional reach the argument builder as given.
        /// </summary>
        public bool IsScriptsFolderIdenticalToDatabase(string referenceScriptsFolderPath, 
                                                       DatabaseConnection databaseConnection, 
                                                       string filterFilePath, 
                                                       Domain.Options options, 
                                                       bool includeStaticData,
                                                       bool ignoreAdditional,
                                                       bool ignoreParserErrors)
        {
            // When ignoreParserErrors is false, AppendUnmaskedArgument receives null instead of
            // the literal /ignoreParserErrors switch.
            var compareArguments = CompareArgumentsBuilder.Compare(filterFilePath, options, includeStaticData, ignoreAdditional)
                                                       .AppendScriptsFolderArguments(referenceScriptsFolderPath, ArgumentType.Source)
                                                       .AppendDatabaseArguments(databaseConnection, ArgumentType.Target)
                                                       .AppendUnmaskedArgument(ignoreParserErrors ? "/ignoreParserErrors" : null)
                                                       .ToGuardedString();
            var compareResult = _compareRunner.RunCompare(compareArguments, _log);
            // The result goes through HandleSQLCompareResult with the target connection before
            // AreDatabasesIdentical is read and returned.
            compareResult.HandleSQLCompareResult(_log, databaseConnection);
            return compareResult.AreDatabasesIdentical;
        }

        public bool IsScriptsFolderIdenticalToScriptsFolder(string referenceScriptsFolderPath,
                                                            string scriptsFolderPath,
                                                            string filterFilePath,
                                                            Domain.Options options,
                                                            bool ignoreAdditional,
                                                            bool ignoreParserErrors)
        {

            // Static data is never compared between two scripts folders: includeStaticData is
            // fixed to false whatever the caller wants, and the second folder is the Target side.
            var compareArguments = CompareArgumentsBuilder.Compare(filterFilePath, options, includeStaticData: false, ignoreAdditional: ignoreAdditional)
                                                       .AppendScriptsFolderArguments(referenceScriptsFolderPath, ArgumentType.Source)
                                                       .AppendScriptsFolderArguments(scriptsFolderPath, ArgumentType.Target)
                                                       .AppendUnmaskedArgument(ignoreParserErrors ? "/ignoreParserErrors" : null)
                                                       .ToGuardedString();
            var compareResult = _compareRunner.RunCompare(compareArguments, _log);

            // Here the target folder path, not a connection, is passed for result handling.
            compareResult.HandleSQLCompareResult(_log, scriptsFolderPath);
            return compareResult.AreDatabasesIdentical;
        }

        public bool IsScriptsFolderIdenticalToPackage(string referenceScriptsFolderPath,
                                                      string packageFilePath,
                                                      string filterFilePath,
                                                      Domain.Options options,
                                                      bool ignoreAdditional,
                                                      bool ignoreParserErrors)
        {
            // The return below sits inside this using block, so the comparison finishes before the
            // temporary folder is disposed.
            using (var unpackedScriptsFolder = _temporaryFolderFactory.CreateFolder())
            {
                _zipper.ExtractToDirectory(packageFilePath, unpackedScriptsFolder.FullPath);
                // Only the db/state subfolder of the unzipped package is compared; for an
                // extraction root T the compared path is T/db/state.
                var scriptsFolderPath = Path.Combine(unpackedScriptsFolder.FullPath, "db", "state");

                // Delegating to the folder-to-folder check means package comparisons also leave
                // static data out.
                return IsScriptsFolderIdenticalToScriptsFolder(referenceScriptsFolderPath, scriptsFolderPath, filterFilePath, options, ignoreAdditional, ignoreParserErrors);
            }
        }

        public bool IsDatabaseStaticDataIdenticalToDatabaseStaticData(DatabaseConnection referenceDatabaseConnection,
                                                                      DatabaseConnection databaseConnection,
                                                                      ICollection<string> tableNames,
                                                                      Domain.Options options,
                                                                      bool ignoreParserErrors)
        {
            // Unlike the schema checks, these arguments come from DataCompareArgumentsBuilder and
            // cover only the listed tableNames between the two connections.
            var dataCompareArguments =
                DataCompareArgumentsBuilder.CompareStaticDataBetweenDatabases(referenceDatabaseConnection, databaseConnection, tableNames, options, ignoreParserErrors);
            var result = _dataCompareRunner.RunDataCompare(dataCompareArguments, _log);
            // The compared database, not the reference one, is passed for result handling.
            result.HandleSQLDataCompareResult(_log, databaseConnection);
            return result.AreDatabasesIdentical;
        }
    }
}
