/*
 * Runs tSQLt unit tests against a database built or chosen from a schema source or project, and
 * returns the parsed XML results. An existing DatabaseConnection is validated and tested in place.
 * Scripts folders, in-memory script sets and packages are written or extracted to a temporary
 * folder and built into a temporary database by the schema updater. A database project is built by
 * the project builder. Test data can be added to the temporary databases; for an existing database
 * only a warning with generator arguments is logged. Each public entry point disposes the database
 * it obtained once results have been parsed, logged and usage reported.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using ZalriLio.DLMAutomation.Compare.Compare;
using ZalriLio.DLMAutomation.Compare.Domain.BuildArtifacts;
using ZalriLio.DLMAutomation.Compare.Domain.Projects;
using ZalriLio.DLMAutomation.Compare.Errors;
using ZalriLio.DLMAutomation.Compare.Projects;
using ZalriLio.DLMAutomation.Compare.ZalrilioTools;
using ZalriLio.DLMAutomation.Compare.SchemaSources;
using ZalriLio.DLMAutomation.Compare.SchemaValidation;
using ZalriLio.DLMAutomation.Compare.SqlProcessing;
using ZalriLio.DLMAutomation.Compare.Validation;
using ZalriLio.DLMAutomation.Shared;
using ZalriLio.DLMAutomation.Shared.Errors;
using ZalriLio.DLMAutomation.Shared.Extensions;
using ZalriLio.DLMAutomation.Shared.FUR;
using ZalriLio.DLMAutomation.Shared.Logging;
using ZalriLio.DLMAutomation.Shared.OS;
using ZalriLio.DLMAutomation.Shared.OS.Temp;
using ZalriLio.DLMAutomation.Shared.Security;
using ZalriLio.DLMAutomation.Shared.Sql;
using ZalriLio.Shared.OSAbstractions.File;

namespace ZalriLio.DLMAutomation.Compare.SchemaTesting
{
    /// <summary>
    /// Holds no state between calls apart from the injected services, so one instance can run
    /// several independent test sessions.
    /// </summary>
    internal class SchemaSourceTester : ISchemaSourceTester
    {
        private readonly IDatabaseConnectionValidator _databaseConnectionValidator;
        private readonly ISchemaUpdater _schemaUpdater;
        private readonly ISqlExecutor _executor;
        private readonly IFileSystem _fileSystem;
        private readonly ILog _log;
        private readonly IProductUsageReporter _productUsageReporter;
        private readonly IZalrilioDatabaseProjectBuilder _zalrilioDatabaseProjectBuilder;
        private readonly ITemporaryDatabaseProvider _temporaryDatabaseProvider;
        private readonly ITemporaryFolderFactory _tempFolderFactory;
        private readonly ITestDataGenerator _testDataGenerator;
        private readonly ITestResultsParser _testResultsParser;
        private readonly IZipper _zipper;
        /// <summary>
        /// Replaces the caller's timeout for running tests and collecting results whenever the
        /// caller did not set one explicitly.
        /// </summary>
        private const int DefaultTestingCommandTimeout = 900;

        public SchemaSourceTester(ISchemaUpdater schemaUpdater,
                                  ISqlExecutor executor,
                                  ITestResultsParser testResultsParser,
                                  ITestDataGenerator testDataGenerator,
                                  ILog log,
                                  ITemporaryFolderFactory tempFolderFactory,
                                  IFileSystem fileSystem,
                                  IZipper zipper,
                                  IDatabaseConnectionValidator databaseConnectionValidator,
                                  IProductUsageReporter productUsageReporter,
                                  IZalrilioDatabaseProjectBuilder zalrilioDatabaseProjectBuilder,
                                  ITemporaryDatabaseProvider temporaryDatabaseProvider)
        {
            _schemaUpdater = schemaUpdater;
            _executor = executor;
            _testResultsParser = testResultsParser;
            _testDataGenerator = testDataGenerator;
            _log = log;
            _tempFolderFactory = tempFolderFactory;
            _fileSystem = fileSystem;
            _zipper = zipper;
            _databaseConnectionValidator = databaseConnectionValidator;
            _productUsageReporter = productUsageReporter;
            _zalrilioDatabaseProjectBuilder = zalrilioDatabaseProjectBuilder;
            _temporaryDatabaseProvider = temporaryDatabaseProvider;
        }

        /// <summary>
        /// Validates the inputs before any database is created, so a bad connection or missing
        /// generator project file fails without creating a temporary database.
        /// </summary>
        public TestResults RunTests(
            ISchemaSource schemaToTest,
            string testToRun,
            bool includeTestData,
            string sqlDataGeneratorProjectFilePath,
            bool isQueryTimeoutUserSet,
            CreateDatabaseParameters createDatabaseParameters)
        {
            CheckInputs(schemaToTest, includeTestData, sqlDataGeneratorProjectFilePath);
            using (var testDatabase = GetTestDatabase(schemaToTest, createDatabaseParameters))
            {
                // An existing database gets no test data here, because CheckInputs has already
                // logged the warning with generator arguments for that case.
                if (!(schemaToTest is DatabaseConnection))
                {
                    AddTestData(includeTestData, sqlDataGeneratorProjectFilePath, testDatabase);
                }

                // The timeout from createDatabaseParameters is only used if isQueryTimeoutUserSet
                // is true; otherwise the default of 900 takes its place further down.
                return RunTests(testDatabase, testToRun, isQueryTimeoutUserSet, createDatabaseParameters.Timeout, schemaToTest.Description.ToString());
            }
        }

        public TestResults RunTests(
            IProjectPath project,
            string testToRun,
            bool includeTestData,
            string sqlDataGeneratorProjectFilePath,
            bool isQueryTimeoutUserSet,
            CreateDatabaseParameters createDatabaseParameters)
        {
            // Dispatches on the concrete project type; the cast to ISchemaSource makes the scripts
            // folder path use the schema-source overload and not this one.
            switch (project)
            {
                case ScriptsFolderPath scriptsFolderPath:
                    return RunTests((ISchemaSource)scriptsFolderPath, testToRun, includeTestData, sqlDataGeneratorProjectFilePath, isQueryTimeoutUserSet, createDatabaseParameters);
                case ZalrilioDatabaseProjectPath zalrilioDatabaseProjectPath:
                    return RunTests(zalrilioDatabaseProjectPath, testToRun, includeTestData, sqlDataGeneratorProjectFilePath, isQueryTimeoutUserSet, createDatabaseParameters);
                default:
                    throw TerminatingException.New(CoreErrors.ProjectTypeNotSupported, null, project, nameof(RunTests), project.GetType().ToString());
            }
        }

        /// <summary>
        /// This path skips CheckInputs, so it repeats the generator project file check before
        /// building the project into a temporary database, then adds data and runs the tests.
        /// </summary>
        private TestResults RunTests(
            ZalrilioDatabaseProjectPath projectToTest,
            string testToRun,
            bool includeTestData,
            string sqlDataGeneratorProjectFilePath,
            bool isQueryTimeoutUserSet,
            CreateDatabaseParameters createDatabaseParameters)
        {
            if (includeTestData)
            {
                // A null path means data is generated without a project file, so only a non-null
                // path has to exist on disk.
                if (sqlDataGeneratorProjectFilePath != null && !_fileSystem.FileExists(sqlDataGeneratorProjectFilePath))
                    throw TerminatingException.New(ZalriLioToolErrors.DataGeneratorProjectFileNotFound, null, sqlDataGeneratorProjectFilePath, sqlDataGeneratorProjectFilePath);
            }

            using (var testDatabase = _temporaryDatabaseProvider.GetDatabase(projectToTest, createDatabaseParameters))
            {
                _zalrilioDatabaseProjectBuilder.Build(projectToTest, testDatabase);

                AddTestData(includeTestData, sqlDataGeneratorProjectFilePath, testDatabase);

                return RunTests(testDatabase, testToRun, isQueryTimeoutUserSet, createDatabaseParameters.Timeout, projectToTest.Path);
            }
        }

        /// <summary>
        /// Maps each schema source kind to a database: a connection is wrapped as an
        /// ExistingDatabase, and every other kind is built from scripts. Database packages pass the
        /// same visitor on to their proxy.
        /// </summary>
        private IDatabase GetTestDatabase(ISchemaSource schemaToTest, CreateDatabaseParameters createDatabaseParameters)
        {
            var schemaSourceVisitor =
                new SchemaSourceVisitor<IDatabase>(databaseConnection => new ExistingDatabase(databaseConnection),
                                                   scriptsFolder => SetupDatabase(scriptsFolder, createDatabaseParameters),
                                                   scriptsFolderPath => SetupDatabase(scriptsFolderPath, createDatabaseParameters),
                                                   packageFilePath => SetupDatabase(packageFilePath, createDatabaseParameters),
                                                   (dbPackage, visitor) => dbPackage.AcceptToProxy(visitor));
            return schemaSourceVisitor.Visit(schemaToTest);
        }

        /// <summary>
        /// Wraps the run with an info log naming the schema, warnings for each failed or erroring
        /// test, and a product usage report once the run has finished.
        /// </summary>
        private TestResults RunTests(IDatabase testDatabase, string testToRun, bool isQueryTimeoutUserSet, int queryTimeOut, string schemaDescription)
        {
            TestResults testResults = null;
            _log.Info($"Running tests contained in {schemaDescription}");
            testResults = RunTests(testDatabase.DatabaseConnection, testToRun, schemaDescription, queryTimeOut, isQueryTimeoutUserSet);
            LogResults(testResults);
            _productUsageReporter.ReportProductUsage(ProductUsageType.TestDatabase);
            return testResults;
        }

        /// <summary>
        /// The visitor returns the connection only for a DatabaseConnection source and null for
        /// every other kind, so only existing databases are validated here.
        /// </summary>
        private void CheckInputs(ISchemaSource schemaToTest, bool includeTestData, string sqlDataGeneratorProjectFilePath)
        {
            var schemaSourceVisitor = new SchemaSourceVisitor<DatabaseConnection>(
                dbConnection => dbConnection,
                scriptsFolder => null,
                scriptsFolderPath => null,
                packageFilePath => null,
                (dbPackage, visitor) => null);

            var connection = schemaSourceVisitor.Visit(schemaToTest);

            if (connection != null)
            {
                _databaseConnectionValidator.Validate(connection, parameterName: "InputObject");
            }

            // Test data cannot be added to an existing database, so the generator command line is
            // built only so the user can run it by hand.
            if (connection != null && includeTestData)
            {
                var arguments = sqlDataGeneratorProjectFilePath == null
                                    ? DataGeneratorArgumentsBuilder.RunDataGenerator(connection)
                                    : DataGeneratorArgumentsBuilder.RunDataGeneratorWithProject(connection, sqlDataGeneratorProjectFilePath);

                _log.Warning($"DLM Automation doesn't support adding test data to an existing database.\r\nYou can call SQL Data Generator with the arguments below to populate the database before running the tests:\r\n    {arguments}");
                // Returning here means the project file check below is skipped for existing
                // databases, since no data is generated for them.
                return;
            }

            if (includeTestData)
            {
                if (sqlDataGeneratorProjectFilePath != null && !_fileSystem.FileExists(sqlDataGeneratorProjectFilePath))
                    throw TerminatingException.New(ZalriLioToolErrors.DataGeneratorProjectFileNotFound, null, sqlDataGeneratorProjectFilePath, sqlDataGeneratorProjectFilePath);
            }
        }

        /// <summary>
        /// All failures are logged before all errors. A run with zero failures and zero errors logs
        /// "All tests passed", and so does a run with no tests at all.
        /// </summary>
        private void LogResults(TestResults testResults)
        {
            var failures = testResults.TestSuites.SelectMany(ts => ts.TestCases.Where(tc => tc.Result == TestState.Failure).Select(tc => new{TestSuite = ts.Name, TestName = tc.Name, tc.Message}));
            var errors = testResults.TestSuites.SelectMany(ts => ts.TestCases.Where(tc => tc.Result == TestState.Error).Select(tc => new{TestSuite = ts.Name, TestName = tc.Name, tc.Message}));

            foreach (var f in failures)
            {
                _log.Warning($"Test failed [{f.TestSuite}].[{f.TestName}] with message {f.Message}");
            }

            foreach (var e in errors)
            {
                _log.Warning($"Error in test [{e.TestSuite}].[{e.TestName}] with message {e.Message}");
            }

            // The totals come from summing the suite counts. For example, suites with 0 failures
            // and 1 error give 1, so the pass message is not logged.
            if (testResults.TotalErrors + testResults.TotalFailures == 0)
            {
                _log.Info("All tests passed");
            }
        }

        /// <summary>
        /// A scripts folder on disk needs no staging and goes straight to the temporary database
        /// build.
        /// </summary>
        private IDatabase SetupDatabase(ScriptsFolderPath scriptsFolderPath, CreateDatabaseParameters createDatabaseParameters)
        {
            return CreateDatabase(scriptsFolderPath, createDatabaseParameters);
        }

        /// <summary>
        /// Does nothing when includeTestData is false. Otherwise it uses default generation when no
        /// project file is given, or the given project file.
        /// </summary>
        private void AddTestData(bool includeTestData, string sqlDataGeneratorProjectFilePath, IDatabase db)
        {
            if (includeTestData)
            {
                _log.Verbose("Inserting Test Data");
                if (sqlDataGeneratorProjectFilePath == null)
                {
                    _testDataGenerator.PopulateWithData(db);
                }
                else
                {
                    _testDataGenerator.PopulateWithDataUsingProject(db, sqlDataGeneratorProjectFilePath);
                }
            }
        }

        /// <summary>
        /// Creates the temporary database, then applies the scripts folder to it. If a
        /// TerminatingException is raised, the partly built database is disposed before the
        /// exception leaves this method.
        /// </summary>
        private IDatabase CreateDatabase(ScriptsFolderPath scriptsFolderPath, CreateDatabaseParameters createDatabaseParameters)
        {
            IDatabase testDatabase = null;
            try
            {
                testDatabase = _temporaryDatabaseProvider.GetDatabase(scriptsFolderPath, createDatabaseParameters);
                _schemaUpdater.UpdateFromScriptsFolder(scriptsFolderPath.Path, testDatabase, createDatabaseParameters);
                return testDatabase;
            }
            catch (TerminatingException e)
            {
                // The null check covers a failure inside GetDatabase, where no database was
                // assigned yet.
                testDatabase?.Dispose();
                // A script execution failure is reported as a test database build error, keeping
                // the inner exception, target object and message. Every other terminating error is
                // rethrown unchanged.
                if (e.Error == CoreErrors.SqlScriptExecutionError)
                    throw TerminatingException.New(CoreErrors.TestBuildDatabaseError, e.InnerException, e.TargetObject, e.Message);
                throw;
            }
        }

        /// <summary>
        /// Writes the in-memory script files to a temporary folder. The database is fully built
        /// before the using block disposes that folder.
        /// </summary>
        private IDatabase SetupDatabase(ScriptsFolder scriptsFolder, CreateDatabaseParameters createDatabaseParameters)
        {
            using (var tempFolder = _tempFolderFactory.CreateFolder())
            {
                _fileSystem.WriteFilesToDisk(tempFolder.FullPath, scriptsFolder.Files);
                return SetupDatabase(new ScriptsFolderPath(tempFolder.FullPath), createDatabaseParameters);
            }
        }

        /// <summary>
        /// Extracts the package archive into a temporary folder and builds from it as a scripts
        /// folder. The folder lives only until the database has been built.
        /// </summary>
        private IDatabase SetupDatabase(PackageFilePath packageFilePath, CreateDatabaseParameters createDatabaseParameters)
        {
            using (var tempFolder = _tempFolderFactory.CreateFolder())
            {
                _zipper.ExtractToDirectory(packageFilePath.Path, tempFolder.FullPath);
                return SetupDatabase(new ScriptsFolderPath(tempFolder.FullPath), createDatabaseParameters);
            }
        }

        /// <summary>
        /// Runs the tests and then collects the results with the same timeout. For example, with
        /// isQueryBatchTimeoutSet false, a caller timeout of 30 is replaced by 900 for both steps.
        /// </summary>
        private TestResults RunTests(DatabaseConnection dbConnection, string testToRun, string schemaDescription, int queryBatchTimeout, bool isQueryBatchTimeoutSet)
        {
            if (!isQueryBatchTimeoutSet)
            {
                queryBatchTimeout = DefaultTestingCommandTimeout;
            }
            RunTestsOnDatabase(dbConnection, testToRun, schemaDescription, queryBatchTimeout);
            var sqlTestResults = GetTestResultsString(dbConnection, queryBatchTimeout);
            return _testResultsParser.Parse(sqlTestResults);
        }

        /// <summary>
        /// Concatenates the first column of every row the formatter returns, in order, so XML that
        /// is split across several rows is put back together as one document before parsing.
        /// </summary>
        private string GetTestResultsString(DatabaseConnection dbConnection, int queryBatchTimeout)
        {
            _log.Info("Collecting results");
            var resultBuilder = new StringBuilder();
            return _executor.ExecuteReader(
                dbConnection,
                "EXEC [tSQLt].[XmlResultFormatter]",
                queryBatchTimeout,
                reader =>
                {
                    while (reader.Read())
                    {
                        resultBuilder.Append(reader.GetString(0));
                    }
                    return resultBuilder.ToString();
                });
        }

        /// <summary>
        /// Runs every test when testToRun is null, or else the named test or test class. Plain SQL
        /// execution errors are logged at debug level and swallowed, so result collection still
        /// goes ahead.
        /// </summary>
        private void RunTestsOnDatabase(DatabaseConnection dbConnection, string testToRun, string schemaDescription, int queryBatchTimeout)
        {
            try
            {
                if (testToRun == null)
                {
                    _log.Verbose("Running all tests");
                    _executor.ExecuteNonQuery(dbConnection,
                                              "EXEC [tSQLt].[RunAll]",
                                              queryBatchTimeout);
                }
                else
                {
                    _log.Verbose($"Running test/testsuite {testToRun}");
                    // The test name is passed as a parameter and is not concatenated into the SQL
                    // text.
                    var parameters = new Dictionary<string, object>()
                                         {
                                             {"@TestToRun", testToRun}
                                         };
                    _executor.ExecuteNonQuery(dbConnection,
                                              "EXEC [tSQLt].[Run] @TestToRun",
                                              parameters,
                                              queryBatchTimeout);
                }
            }
            catch (TerminatingException e)
            {
                // A missing tSQLt.RunAll or tSQLt.Run procedure is reported as tSQLt not being
                // present in the schema being tested. Other missing procedures fall through to the
                // next check.
                if (e.Error == ZalriLioToolErrors.StoredProcedureNotFound)
                {
                    if (e.Message.Contains("'tSQLt.RunAll'") || e.Message.Contains("'tSQLt.Run'"))
                        throw TerminatingException.New(ZalriLioToolErrors.TSQLTNotPresent, e.InnerException, e.TargetObject, schemaDescription);
                }
                if (e.Error != CoreErrors.SqlExecutionError)
                    throw;
                _log.Debug(e.Message);
            }
        }
    }
}
