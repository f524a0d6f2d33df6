/*
 * Brings a database's schema into line with a scripts folder, and cleans an existing database by
 * running the same update against a temporary folder and then emptying its deployment metadata
 * table. Both public update entry points go through UpdateFromScriptsFolderWithAction, which
 * unpacks CreateDatabaseParameters into the arguments of PerformUpdate.
 */
using System;
using ZalriLio.DLMAutomation.Compare.Errors;
using ZalriLio.DLMAutomation.Compare.Filters;
using ZalriLio.DLMAutomation.Compare.Projects;
using ZalriLio.DLMAutomation.Compare.SchemaValidation;
using ZalriLio.DLMAutomation.Compare.SqlProcessing;
using ZalriLio.DLMAutomation.Shared.Errors;
using ZalriLio.DLMAutomation.Shared.Logging;
using ZalriLio.DLMAutomation.Shared.OS.Temp;
using ZalriLio.DLMAutomation.Compare.Domain;

namespace ZalriLio.DLMAutomation.Compare.Compare
{
    internal partial class SchemaUpdater : ISchemaUpdater
    {
        /// <summary>
        /// Passed as the timeout where the caller supplies none: in Clean's update and in the
        /// metadata truncation.
        /// </summary>
        private const int NoTimeout = 0;
        private readonly ICompareUpdateGenerator _compareUpdateGenerator;
        private readonly ISqlExecutor _sqlExecutor;
        private readonly ISqlCompareOptionsParser _sqlCompareOptionsParser;
        private readonly ILog _log;
        private readonly ITemporaryFolderFactory _temporaryFolderFactory;
        private readonly IFilterProvider _filterProvider;

        public SchemaUpdater(ICompareUpdateGenerator compareUpdateGenerator, ISqlExecutor sqlExecutor, ISqlCompareOptionsParser sqlCompareOptionsParser, IFilterProvider filterProvider, ILog log, ITemporaryFolderFactory temporaryFolderFactory)
        {
            _compareUpdateGenerator = compareUpdateGenerator;
            _sqlExecutor = sqlExecutor;
            _sqlCompareOptionsParser = sqlCompareOptionsParser;
            _log = log;
            _temporaryFolderFactory = temporaryFolderFactory;
            _filterProvider = filterProvider;
        }
        public void UpdateFromScriptsFolder(string scriptsFolderPath, IDatabase database, CreateDatabaseParameters createDatabaseParameters)
        {
            UpdateFromScriptsFolderWithAction(scriptsFolderPath, database, createDatabaseParameters);
        }

        /// <summary>
        /// Behaves exactly like UpdateFromScriptsFolder, since both call the same helper with the
        /// same arguments.
        /// </summary>
        public void UpdateFromScriptsFolderWithNoWarning(string scriptsFolderPath, IDatabase database, CreateDatabaseParameters createDatabaseParameters)
        {
            UpdateFromScriptsFolderWithAction(scriptsFolderPath, database, createDatabaseParameters);
        }

        public void Clean(ExistingDatabase database, string sqlCompareOptions, string filterFilePath)
        {
            try
            {
                _log.Info($"Cleaning {database.DatabaseConnection}.");
                using (var tempFolder = _temporaryFolderFactory.CreateFolder())
                {
                    // A temporary folder's path stands in for the scripts folder, with
                    // Serializable isolation, NoTimeout and parser errors not ignored; the folder
                    // is disposed before the catch block runs.
                    PerformUpdate(tempFolder.FullPath, database, sqlCompareOptions, Shared.Domain.TransactionIsolationLevel.Serializable, filterFilePath, NoTimeout, false);
                    // Runs only after PerformUpdate returns, so a failed update leaves the
                    // metadata table untouched.
                    CleanDeploymentMetadata(database);
                }
            }
            catch (Exception ex)
            {
                // A failure in either the update or the truncation is rethrown as a terminating
                // error carrying the database, its connection, and the original message and stack
                // trace.
                throw TerminatingException.New(ZalriLioToolErrors.UnableToCleanExistingDatabase, ex, database, database.DatabaseConnection, ex.Message, ex.StackTrace);
            }
        }

        private void UpdateFromScriptsFolderWithAction(string scriptsFolderPath, IDatabase database, CreateDatabaseParameters createDatabaseParameters)
        {
            _log.Verbose($"Updating {database.DatabaseConnection} to schema in scripts folder.");
            PerformUpdate(scriptsFolderPath, database, createDatabaseParameters.SqlCompareOptions, createDatabaseParameters.TransactionIsolationLevel, createDatabaseParameters.FilterFilePath, createDatabaseParameters.Timeout, createDatabaseParameters.IgnoreParserErrors);
        }

        private void CleanDeploymentMetadata(IDatabase database)
        {
            // OBJECT_ID with type 'U' is non-null only when that user table exists, so a database
            // without ZalriLioLocal.DeploymentMetadata skips the TRUNCATE instead of failing on
            // it.
            _sqlExecutor.ExecuteNonQuery(database.DatabaseConnection, @"IF OBJECT_ID (N'ZalriLioLocal.DeploymentMetadata', N'U') IS NOT NULL
    TRUNCATE TABLE ZalriLioLocal.DeploymentMetadata;", NoTimeout);
        }
    }
}
