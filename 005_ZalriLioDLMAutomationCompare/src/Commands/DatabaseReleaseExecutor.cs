/*
 * Deploys a prepared database release to a target database. It parses the release's update script
 * and stops on warnings, then checks the target against the release's Target and Source scripts
 * folders, runs the script, can write a note to the server's error log, checks the result against
 * Source and reports usage. Each schema check goes through
 * AreScriptsFolderAndTargetSchemasIdentical, which writes a scripts folder and any filter into
 * temporary files, because the equality checker takes a folder path. The release supplies schemas,
 * filter and options; DeployReleaseArtifactParameters supplies the target connection and switches.
 */
using System.Collections.Generic;
using ZalriLio.DLMAutomation.Compare.Compare;
using ZalriLio.DLMAutomation.Compare.Domain;
using ZalriLio.DLMAutomation.Compare.Domain.ReleaseArtifacts;
using ZalriLio.DLMAutomation.Compare.SchemaSources;
using ZalriLio.DLMAutomation.Compare.SqlProcessing;
using ZalriLio.DLMAutomation.Compare.Validation;
using ZalriLio.DLMAutomation.Shared;
using ZalriLio.DLMAutomation.Shared.Errors;
using ZalriLio.DLMAutomation.Shared.Extensions;
using ZalriLio.DLMAutomation.Shared.FUR;
using ZalriLio.DLMAutomation.Shared.Logging;
using ZalriLio.DLMAutomation.Shared.OS.Temp;
using ZalriLio.Shared.OSAbstractions.File;

namespace ZalriLio.DLMAutomation.Compare.Commands
{
    internal class DatabaseReleaseExecutor : IDatabaseReleaseExecutor
    {
        private readonly ITemporaryFileFactory _temporaryFileFactory;
        private readonly ITemporaryFolderFactory _temporaryFolderFactory;
        private readonly ILog _log;
        private readonly IFileSystem _fileSystem;
        private readonly ISchemaEqualityChecker _schemaEqualityChecker;
        private readonly ISqlExecutor _sqlExecutor;
        private readonly ISqlUpdateScriptParser _sqlUpdateScriptParser;
        private readonly IDatabaseConnectionValidator _databaseConnectionValidator;
        private readonly IProductUsageReporter _productUsageReporter;
        /// <summary>
        /// Format string for string.Format: the doubled braces become literal braces in the
        /// JSON-like text, and both {0} slots take the database name. The message sits inside a
        /// single-quoted SQL literal, so the caller doubles apostrophes first: a database named a'b
        /// appears as a''b.
        /// </summary>
        private const string c_monitorAnnotationSql =
    "xp_logevent 55000, 'Zalrilio DLM Automation: {{ \"deployment\": {{ \"description\" : \"Zalrilio DLM Automation deployed changes to {0}\", database: \"{0}\"  }} }}'";

        public DatabaseReleaseExecutor(
            ITemporaryFileFactory temporaryFileFactory,
            ITemporaryFolderFactory temporaryFolderFactory,
            ILog log,
            IFileSystem fileSystem,
            ISchemaEqualityChecker schemaEqualityChecker,
            ISqlExecutor sqlExecutor,
            ISqlUpdateScriptParser sqlUpdateScriptParser,
            IDatabaseConnectionValidator databaseConnectionValidator,
            IProductUsageReporter productUsageReporter)
        {
            _temporaryFileFactory = temporaryFileFactory;
            _temporaryFolderFactory = temporaryFolderFactory;
            _log = log;
            _fileSystem = fileSystem;
            _schemaEqualityChecker = schemaEqualityChecker;
            _sqlExecutor = sqlExecutor;
            _sqlUpdateScriptParser = sqlUpdateScriptParser;
            _databaseConnectionValidator = databaseConnectionValidator;
            _productUsageReporter = productUsageReporter;
        }

        /// <summary>
        /// Returns without changing the database in two cases: the parsed script has no statements,
        /// or the pre-update check finds the target already matches Source. Usage is reported only
        /// when the script has run and any post-check has passed.
        /// </summary>
        public void ApplyDatabaseRelease(DatabaseRelease databaseRelease, DeployReleaseArtifactParameters deployReleaseArtifactParameters)
        {
            // The connection is validated before any parsing or comparing; "DeployTo" is the label
            // handed to the validator.
            _databaseConnectionValidator.Validate(deployReleaseArtifactParameters.DeployToDatabase, "DeployTo");

            // The script is split into statements once, and ApplySqlScript later runs this same
            // list; an empty list means there is nothing to deploy.
            IReadOnlyList<string> sqlStatements = _sqlUpdateScriptParser.Parse(databaseRelease.UpdateSql);
            if (sqlStatements.Count == 0)
            {
                _log.Info("The update script doesn't contain any SQL statements. Skipping the update.");
                return;
            }

            // Warnings stored in the release are checked before any comparison or change. Null
            // goes as the second argument, where SyncSchema passes its target connection.
            var warningsAborter = new WarningsAborter(deployReleaseArtifactParameters.AbortOnWarningLevel);
            warningsAborter.AbortIfWarningsAboveMinimum(databaseRelease.Warnings, null);

            var targetScriptsFolder = databaseRelease.Target;
            var sourceScriptsFolder = databaseRelease.Source;
            var deployTo = deployReleaseArtifactParameters.DeployToDatabase;
            var filter = databaseRelease.Filter;
            var options = databaseRelease.Options;
            var includeStaticData = databaseRelease.StaticDataIncluded;
            var ignoreAdditional = databaseRelease.IgnoreAdditional;
            var ignoreParserErrors = databaseRelease.IgnoreParserErrors;
            
            // Both descriptions use the same wording and differ only by the scripts folder's
            // timestamp, which tells them apart in logs and errors.
            var sourceDescription = string.Format("the schema in the Database Release object (created at {0})", sourceScriptsFolder.Timestamp);
            var targetDescription = string.Format("the schema in the Database Release object (created at {0})", targetScriptsFolder.Timestamp);
            if (deployReleaseArtifactParameters.SkipPreUpdateSchemaCheck)
            {
                _log.Info("Skipping check of target database schema before applying update.");
            }
            else
            {
                _log.Info("Checking target database schema is in expected state before applying update.");
                // There are three outcomes. If the target equals the release's Target schema, the
                // update goes ahead. If it already equals Source, the update is skipped as already
                // applied. Otherwise the deployment stops with an error.
                if (!AreScriptsFolderAndTargetSchemasIdentical(targetScriptsFolder, deployTo, filter,
                    options, includeStaticData, ignoreAdditional, targetDescription, ignoreParserErrors))
                {
                    _log.Info("Target database schema is not in the expected state.\r\n" +
                              " Checking if target database schema matches Source schema.");
                    if (AreScriptsFolderAndTargetSchemasIdentical(sourceScriptsFolder, deployTo, filter,
                        options, includeStaticData, ignoreAdditional, sourceDescription, ignoreParserErrors))
                    {
                        // Schemas are already as in Source. Can safely quit.
                        _log.Info("Target database schema matches the Source schema. Skipping the update.");
                        return;
                    }
                    // Whether static data is included picks the error kind; the expected schema
                    // named here is the Target snapshot, set against the actual target connection.
                    throw TerminatingException.New(
                        includeStaticData
                            ? CoreErrors.SchemasAndStaticDataAreNotIdentical
                            : CoreErrors.SchemasAreNotIdentical,
                        scriptName: "Pre-update schema check",
                        sourceDescription: targetDescription,
                        targetDescription: deployTo.Description.ToString());
                }
            }

            _log.Info($"Applying update script to {deployReleaseArtifactParameters.DeployToDatabase.Description}.");
            // Only TerminatingException is caught, so other exceptions from running the script
            // pass through unchanged.
            try
            {
                _sqlExecutor.ApplySqlScript(deployReleaseArtifactParameters.DeployToDatabase, sqlStatements,
                    deployReleaseArtifactParameters.CommandTimeout, (infoMessage => _log.Info(infoMessage)));

                // The annotation runs only after the script succeeded. Its empty catch drops any
                // failure, so an error-log write never fails the deployment or reaches the outer
                // catch.
                if (!deployReleaseArtifactParameters.DisableMonitorAnnotation)
                {
                    try
                    {
                        _sqlExecutor.ExecuteNonQuery(deployReleaseArtifactParameters.DeployToDatabase,
                            string.Format(c_monitorAnnotationSql,
                                deployReleaseArtifactParameters.DeployToDatabase.Database?.Replace("'", "''")),
                            deployReleaseArtifactParameters.CommandTimeout);
                    }
                    catch
                    {
                    }
                }
            }
            catch (TerminatingException exception)
            {
                // A script execution error is rethrown as an update-script failure, keeping the
                // inner exception, target object and message; any other TerminatingException is
                // rethrown as it is, with its stack.
                if (exception.Error == CoreErrors.SqlScriptExecutionError)
                {
                    throw TerminatingException.New(CoreErrors.UpdateScriptFailure, exception.InnerException,
                        exception.TargetObject, exception.Message);
                }
                throw;
            }
                
            _log.Info($"Update script successfully applied to {deployReleaseArtifactParameters.DeployToDatabase.Description}.");
                

            if (deployReleaseArtifactParameters.SkipPostUpdateSchemaCheck)
            {
                _log.Info("Skipping post-update schema check.");
            }
            else
            {
                _log.Info("Checking target database schema is in expected state:");
                // After the update the target is compared with Source, not Target, because the
                // script is meant to take it from one to the other.
                if (!AreScriptsFolderAndTargetSchemasIdentical(sourceScriptsFolder, deployTo, filter,
                    options, includeStaticData, ignoreAdditional, sourceDescription, ignoreParserErrors))
                {
                    throw TerminatingException.New(
                        includeStaticData
                            ? CoreErrors.SchemasAndStaticDataAreNotIdentical
                            : CoreErrors.SchemasAreNotIdentical,
                        scriptName: "Post-update schema check",
                        sourceDescription: sourceDescription,
                        targetDescription: deployTo.Description.ToString());
                }
            }

            _log.Info($"Updates to {deployTo.Description} were deployed. Current schema now matches the schema of {sourceScriptsFolder.Description} (created at {sourceScriptsFolder.Timestamp}).");
            
            // Reached only on the full path; both early returns skip this report.
            _productUsageReporter.ReportProductUsage(ProductUsageType.UseDatabaseRelease);
        }

        /// <summary>
        /// Returns the equality checker's verdict for one scripts folder against the live target,
        /// using temporary files that are disposed before the method returns.
        /// </summary>
        private bool AreScriptsFolderAndTargetSchemasIdentical(Domain.Projects.ScriptsFolder scriptsFolder, DatabaseConnection targetDatabaseConnection,
            Filter filter,
            Options options, bool includeStaticData, bool ignoreAdditionalObjects, string scriptsFolderDescription, bool ignoreParserErrors)
        {
            using (ITemporaryFolder temporaryFolder = _temporaryFolderFactory.CreateFolder())
            {
                ITemporaryFile temporaryFilterFile = null;
                try
                {
                    // Without a filter no file is created, and a null path goes to the checker.
                    if (filter != null)
                    {
                        temporaryFilterFile = _temporaryFileFactory.CreateFileWithExtension(".scpf", true);
                        temporaryFilterFile.WriteAllBytes(filter.Value);
                    }

                    _fileSystem.WriteFilesToDisk(temporaryFolder.FullPath, scriptsFolder.Files);
                    _log.Info($"Comparing {scriptsFolderDescription} to the current schema of {targetDatabaseConnection.Description}.");

                    // The result is taken before the finally and using blocks dispose of the
                    // filter file and the folder.
                    return _schemaEqualityChecker.IsScriptsFolderIdenticalToDatabase(temporaryFolder.FullPath,
                        targetDatabaseConnection, temporaryFilterFile?.FullPath, options, includeStaticData,
                        ignoreAdditionalObjects, ignoreParserErrors);
                }
                finally
                {
                    temporaryFilterFile?.Dispose();
                }
            }
        }
    }
}
