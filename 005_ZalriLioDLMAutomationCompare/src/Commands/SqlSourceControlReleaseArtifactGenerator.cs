/*
 * Builds a database release from one source schema and one or more target schemas. Compare options
 * are parsed and every schema source is validated. The source is then turned into a scripts folder
 * and a filter is chosen. All targets are checked against a reference target for identical schema,
 * and for identical static data when that applies. The update script from the source to the
 * preferred target is generated, warnings at or above the abort level stop the run, and an HTML
 * report and the scripts are packaged into a DatabaseRelease.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using ZalriLio.DLMAutomation.Compare.Compare;
using ZalriLio.DLMAutomation.Compare.Domain;
using ZalriLio.DLMAutomation.Compare.Domain.BuildArtifacts;
using ZalriLio.DLMAutomation.Compare.Domain.Projects;
using ZalriLio.DLMAutomation.Compare.Domain.ReleaseArtifacts;
using ZalriLio.DLMAutomation.Compare.Filters;
using ZalriLio.DLMAutomation.Compare.SchemaSources;
using ZalriLio.DLMAutomation.Compare.Validation;
using ZalriLio.DLMAutomation.Shared.Domain;
using ZalriLio.DLMAutomation.Shared.Errors;
using ZalriLio.DLMAutomation.Shared.Extensions;
using ZalriLio.DLMAutomation.Shared.FUR;
using ZalriLio.DLMAutomation.Shared.Logging;
using ZalriLio.DLMAutomation.Shared.OS.Temp;
using ZalriLio.Compare.Report;
using ZalriLio.Shared.OSAbstractions.File;

namespace ZalriLio.DLMAutomation.Compare.Commands
{
    /// <summary>
    /// Keeps only the injected collaborators in readonly fields, so no per-release state is held
    /// between calls.
    /// </summary>
    class SqlSourceControlReleaseArtifactGenerator : ISqlSourceControlReleaseArtifactGenerator
    {
        private readonly ICompareUpdateGenerator _compareUpdateGenerator;
        private readonly ITemporaryFileFactory _temporaryFileFactory;
        private readonly ISchemaSourceValidator _schemaSourceValidator;
        private readonly IFilterProvider _filterProvider;
        private readonly ILog _log;
        private readonly ITemporaryFolderFactory _temporaryFolderFactory;
        private readonly IFileSystem _fileSystem;
        private readonly IStaticDataTableNameProvider _staticDataTableNameProvider;
        private readonly IScriptsFolderGenerator _scriptsFolderGenerator;
        private readonly ISchemaEqualityChecker _schemaEqualityChecker;
        private readonly ISqlCompareOptionsParser _sqlCompareOptionsParser;
        private readonly IHtmlReportGenerator _htmlReportGenerator;
        private readonly IProductUsageReporter _productUsageReporter;

        public SqlSourceControlReleaseArtifactGenerator(ICompareUpdateGenerator compareUpdateGenerator,
            ITemporaryFileFactory temporaryFileFactory,
            ISchemaSourceValidator schemaSourceValidator,
            IFilterProvider filterProvider,
            ILog log,
            ITemporaryFolderFactory temporaryFolderFactory,
            IFileSystem fileSystem,
            IStaticDataTableNameProvider staticDataTableNameProvider,
            IScriptsFolderGenerator scriptsFolderGenerator,
            ISchemaEqualityChecker schemaEqualityChecker,
            ISqlCompareOptionsParser sqlCompareOptionsParser,
            IHtmlReportGenerator htmlReportGenerator,
            IProductUsageReporter productUsageReporter)
        {
            _compareUpdateGenerator = compareUpdateGenerator;
            _temporaryFileFactory = temporaryFileFactory;
            _schemaSourceValidator = schemaSourceValidator;
            _filterProvider = filterProvider;
            _log = log;
            _temporaryFolderFactory = temporaryFolderFactory;
            _fileSystem = fileSystem;
            _staticDataTableNameProvider = staticDataTableNameProvider;
            _scriptsFolderGenerator = scriptsFolderGenerator;
            _schemaEqualityChecker = schemaEqualityChecker;
            _sqlCompareOptionsParser = sqlCompareOptionsParser;
            _htmlReportGenerator = htmlReportGenerator;
            _productUsageReporter = productUsageReporter;
        }

        /// <summary>
        /// The steps run in a fixed order: options, validation, source folder, filter, target
        /// agreement, update script, warning check, report, package. checkForAbort is invoked after
        /// each validation and after each target comparison, and anything it throws propagates out
        /// of this method. targetSchemaSources needs at least one item, because the preferred
        /// target is taken with First.
        /// </summary>
        public DatabaseRelease GenerateReleaseArtifact(IList<ISchemaSource> targetSchemaSources,
            ISchemaSource sourceSchemaSource,
            string filterFilePath,
            string sqlCompareOptions,
            TransactionIsolationLevel transactionIsolationLevel,
            bool ignoreStaticData,
            bool includeIdenticalObjectsInReport,
            bool ignoreAdditional,
            Action checkForAbort,
            bool ignoreParserErrors,
            WarningSeverity abortOnWarningLevel)
        {
            // Caller options are parsed on top of Options.Default, and the result is the single
            // options set used for every comparison and stored in the release.
            var options = _sqlCompareOptionsParser.ParseSqlCompareOptionsParameter(
                sqlCompareOptions, Options.Default);
            // With ignoreParserErrors set, ThrowOnFileParseFailed is taken out of the options, and
            // the same flag is also passed to every scripts-folder build and comparison below.
            if (ignoreParserErrors)
            {
               options = options.Without("ThrowOnFileParseFailed");
            }

            // The source is validated before any target, so a bad source fails first under the
            // "Source" label.
            _schemaSourceValidator.ValidateSchemaSource(sourceSchemaSource, "Source");
            checkForAbort();

            foreach (var targetSchemaSource in targetSchemaSources)
            {
                _schemaSourceValidator.ValidateSchemaSource(targetSchemaSource, "Target");
                checkForAbort();
            }

            // The source folder is built with an empty table list; static table names are read
            // from this folder afterwards rather than supplied to it.
            var sourceScriptsFolder = _scriptsFolderGenerator.MakeScriptsFolderFromSchemaSource(sourceSchemaSource, false, new List<string>(), ignoreParserErrors);

            // The filter may be null, and the target check handles that by passing a null filter
            // path.
            var filterToUse = _filterProvider.SelectFilter(sourceScriptsFolder, filterFilePath);

            // Only check static data if the source schema is a scripts folder and a target is a database
            var checkStaticData = !ignoreStaticData && targetSchemaSources.Any(SchemaSourceVisitor.IsADatabase.Visit) && SchemaSourceVisitor.IsAScriptsFolder.Visit(sourceSchemaSource);
            // Table names come from the source folder only when checkStaticData holds. Otherwise
            // the empty list makes the target check skip its static-data comparison, which needs
            // at least one name.
            var tableNames = checkStaticData ? _staticDataTableNameProvider.GetStaticDataTableNames(sourceScriptsFolder).ToList() : new List<string>();

            // Throws if the targets differ. Otherwise it returns the scripts folder of the
            // reference target, which is the same item picked on the next line because both picks
            // see the same list in the same order.
            var targetScriptsFolder = CheckTargetSchemaSourcesAreEqualAndReturnScriptsFolder(filterToUse, options, targetSchemaSources, ignoreStaticData, ignoreAdditional, tableNames, checkForAbort, ignoreParserErrors);

            _log.Info("Creating the update script.");
            // For example, targets [folderA, db1, db2] give db1, the first database, while
            // [folderA, folderB] give folderA.
            var preferredSchemaSource = GetPreferredSchemaSource(targetSchemaSources);
            var compareOutput = _compareUpdateGenerator.GetUpdateFrom(sourceSchemaSource, preferredSchemaSource, filterToUse, options, transactionIsolationLevel, checkStaticData, ignoreAdditional, ignoreParserErrors);

            // Extract the warnings from a compare and throw an exception if any reach a given level - do this before generating the report.
            new WarningsAborter(abortOnWarningLevel).AbortIfWarningsAboveMinimum(compareOutput.Warnings, null);

            // Pairs each static table's file content in the source folder with that in the
            // reference target folder, plus the names the compare reported as modified. Without
            // the check, an empty instance is used.
            var staticDataInfo = checkStaticData 
                ? GenerateStaticDataInfo(sourceScriptsFolder, targetScriptsFolder, compareOutput.ModifiedStaticDataTableNames) 
                : StaticDataInfo.Empty;

            string htmlReport;
            // The logo is read from the assembly's embedded resources and disposed as soon as the
            // report string exists, so the report generator must consume the stream within this
            // call.
            using (var headerImageResourceStream = typeof (SqlSourceControlReleaseArtifactGenerator).Assembly.GetManifestResourceStream("dlm-automation-logo.png"))
            {
                // Warnings become report entries whose severity is the enum name as text, paired
                // with the update SQL.
                var sqlDeploymentInfo = new SqlDeployment(compareOutput.Warnings.Select(ConvertWarning), compareOutput.UpdateSql);

                htmlReport = _htmlReportGenerator.GenerateReport(
                    compareOutput.ReportXml, staticDataInfo, sqlDeploymentInfo,
                    compareOutput.ReportCreationTime, includeIdenticalObjectsInReport,  "DLM Automation",
                    headerImageResourceStream);
            }

            // The filter, options and flags are kept alongside the scripts, so the comparison
            // settings travel with the artifact.
            var releaseArtifact = new DatabaseRelease(targetScriptsFolder, 
                sourceScriptsFolder,
                compareOutput.UpdateSql,
                htmlReport,
                compareOutput.Warnings,
                filterToUse,
                options,
                checkStaticData,
                ignoreAdditional,
                ignoreParserErrors);

            // Usage is reported only after the artifact is fully built; any earlier throw,
            // including a warning abort, skips it.
            _productUsageReporter.ReportProductUsage(ProductUsageType.NewDatabaseRelease);
            return releaseArtifact;
        }

        /// <summary>
        /// Both maps use the same lookup, so a table present in only one folder appears in only one
        /// map.
        /// </summary>
        private StaticDataInfo GenerateStaticDataInfo(ScriptsFolder sourceScriptsFolder, ScriptsFolder targetScriptsFolder, IEnumerable<string> modifiedStaticDataTableNames)
        {
            var sourceNamesAndContent = GetNamesAndContent(sourceScriptsFolder);
            var targetNamesAndContent = GetNamesAndContent(targetScriptsFolder);
            return new StaticDataInfo(sourceNamesAndContent, targetNamesAndContent, modifiedStaticDataTableNames);
        }

        /// <summary>
        /// Maps each static table name to the raw bytes of its data file, found by resolving the
        /// name to a path among the folder's files. ToDictionary throws if the provider yields the
        /// same name twice.
        /// </summary>
        private Dictionary<string, byte[]> GetNamesAndContent(ScriptsFolder scriptsFolder)
        {
            return _staticDataTableNameProvider.GetStaticDataTableNames(scriptsFolder)
                .ToDictionary(
                    x => x,
                    x =>
                    {
                        var tableDataPath = _staticDataTableNameProvider.GetStaticDataFilePathFromTableName(scriptsFolder.Files, x);
                        var tableDataContent = scriptsFolder.Files[tableDataPath];
                        return tableDataContent;
                    });
        }

        /// <summary>
        /// Severity.ToString gives the enum member's name rather than its number.
        /// </summary>
        private static CompareWarning ConvertWarning(Warning warning)
        {
            return new CompareWarning(warning.Severity.ToString(), warning.Details);
        }

        /// <summary>
        /// Adapts the in-memory filter to the path-based equality checker. The filter bytes are
        /// written to a temporary .scpf file that exists only inside the using block, so every
        /// target comparison must finish before it is disposed.
        /// </summary>
        private ScriptsFolder CheckTargetSchemaSourcesAreEqualAndReturnScriptsFolder(
           Filter filterToUse,
           Options options,
           IEnumerable<ISchemaSource> targetSchemaSources,
           bool ignoreStaticData,
           bool ignoreAdditional,
           ICollection<string> tableNames,
           Action checkForAbort,
           bool ignoreParserErrors)
        {
            // With no filter, no file is created and a null path is passed on.
            if (filterToUse == null)
            {
                return CheckTargetSchemaSourcesAreEqualAndReturnScriptsFolder(targetSchemaSources, null, options, ignoreStaticData, ignoreAdditional, tableNames, checkForAbort, ignoreParserErrors);
            }
            using (var filterFile = _temporaryFileFactory.CreateFileWithExtension(".scpf", true))
            {
                filterFile.WriteAllBytes(filterToUse.Value);
                return CheckTargetSchemaSourcesAreEqualAndReturnScriptsFolder(targetSchemaSources, filterFile.FullPath, options, ignoreStaticData, ignoreAdditional, tableNames, checkForAbort, ignoreParserErrors);
            }
        }

        /// <summary>
        /// Chooses a reference target, builds its scripts folder and compares every other target
        /// with it. With a single target there is nothing to compare, and its folder is returned
        /// directly.
        /// </summary>
        private ScriptsFolder CheckTargetSchemaSourcesAreEqualAndReturnScriptsFolder(IEnumerable<ISchemaSource> schemaSources, string filterFilePath, Options options, bool ignoreStaticData, bool ignoreAdditional, ICollection<string> tableNames, Action checkForAbort, bool ignoreParserErrors)
        {
            // Enumerates the sequence once, reusing it if it is already a collection, because it
            // is enumerated again for the reference choice and for the copy below.
            schemaSources = schemaSources as ICollection<ISchemaSource> ?? schemaSources.ToList();
            var referenceSchemaSource = GetPreferredSchemaSource(schemaSources);
            var referenceSchemaSourceIsDatabase = SchemaSourceVisitor.IsADatabase.Visit(referenceSchemaSource);

            // Unlike the source folder, this build receives ignoreStaticData and the table names,
            // so the reference folder can carry those tables' static data.
            var referenceScriptsFolder = _scriptsFolderGenerator.MakeScriptsFolderFromSchemaSource(referenceSchemaSource, ignoreStaticData, tableNames, ignoreParserErrors);
            checkForAbort();

            // A copy is taken so the caller's list is not changed. Remove drops only the first
            // item equal to the reference, so a duplicate entry would still be compared against
            // it.
            var schemaSourcesMinusReferenceSchemaSource = schemaSources.ToList();
            schemaSourcesMinusReferenceSchemaSource.Remove(referenceSchemaSource);

            if (schemaSourcesMinusReferenceSchemaSource.Any())
            {
                _log.Info("More than one schema is specified as Target. Checking that the schemas are the same.");
                CheckAllSourcesHaveIdenticalSchemaToReferenceScriptsFolder(referenceScriptsFolder, schemaSourcesMinusReferenceSchemaSource, filterFilePath, options, ignoreAdditional, checkForAbort, ignoreParserErrors);
                // Static data is compared only when the reference is a database and at least one
                // table name exists. The as-cast below relies on the IsADatabase result.
                if (referenceSchemaSourceIsDatabase && (!ignoreStaticData && tableNames.Count > 0))
                {
                    CheckAllSourcesHaveIdenticalStaticDataToReferenceConnection(referenceSchemaSource as DatabaseConnection, schemaSourcesMinusReferenceSchemaSource, tableNames, options, checkForAbort, ignoreParserErrors);
                }
            }

            return referenceScriptsFolder;
        }

        /// <summary>
        /// Prefers the first database connection and falls back to the first item of any kind. An
        /// empty sequence makes First throw InvalidOperationException.
        /// </summary>
        private static ISchemaSource GetPreferredSchemaSource(
            IEnumerable<ISchemaSource> schemaSources)
        {
            var databaseConnections = schemaSources.Where(SchemaSourceVisitor.IsADatabase.Visit).ToList();

            return !databaseConnections.Any() ? schemaSources.First() : databaseConnections.First();
        }

        /// <summary>
        /// Writes the reference files once to a temporary folder and compares each target against
        /// that path; the folder is disposed after the loop.
        /// </summary>
        private void CheckAllSourcesHaveIdenticalSchemaToReferenceScriptsFolder(
            ScriptsFolder referenceScriptsFolder,
            IEnumerable<ISchemaSource> schemaSources,
            string filterFilePath,
            Options options,
            bool ignoreAdditional,
            Action checkForAbort,
            bool ignoreParserErrors)
        {
            using (var temporaryFolder = _temporaryFolderFactory.CreateFolder())
            {
                var temporaryFolderFullPath = temporaryFolder.FullPath;
                _fileSystem.WriteFilesToDisk(temporaryFolderFullPath,
                    referenceScriptsFolder.Files);

                // Each kind of schema source maps to its own comparison, and a database package is
                // handed to AcceptToProxy together with this visitor.
                var databaseConnectionVisitor = new SchemaSourceVisitor<bool>(
                    connection => IsConnectionIdenticalToReferenceScriptsFolder(temporaryFolderFullPath, connection, filterFilePath, options, ignoreAdditional, ignoreParserErrors),
                    folder => IsScriptsFolderIdenticalToReferenceScriptsFolder(temporaryFolderFullPath, folder, filterFilePath, options, ignoreAdditional, ignoreParserErrors),
                    folderPath => IsScriptsFolderPathIdenticalToReferenceScriptsFolder(temporaryFolderFullPath, folderPath, filterFilePath, options, ignoreAdditional, ignoreParserErrors),
                    packagePath => IsPackageIdenticalToReferenceScriptsFolder(temporaryFolderFullPath, packagePath, filterFilePath, options, ignoreAdditional, ignoreParserErrors),
                    (dbPackage, visitor) => dbPackage.AcceptToProxy(visitor));

                foreach (var schemaSource in schemaSources)
                {
                    _log.Info(string.Format("Checking that {0} has the same schema as {1}.", schemaSource.Description, referenceScriptsFolder.Description));
                    // The first mismatch throws and stops the loop, so later targets are not
                    // checked.
                    if (!databaseConnectionVisitor.Visit(schemaSource))
                    {
                        throw TerminatingException.New(CoreErrors.SchemasAreNotIdentical, null, null, "Schema check", referenceScriptsFolder.Description.ToString(), schemaSource.Description.ToString());
                    }
                    checkForAbort();
                }
            }
        }

        /// <summary>
        /// Only database connections are compared here; scripts folders, folder paths and packages
        /// count as matching because the visitor returns true for them.
        /// </summary>
        private void CheckAllSourcesHaveIdenticalStaticDataToReferenceConnection(
            DatabaseConnection referenceDatabaseConnection,
            IEnumerable<ISchemaSource> schemaSources,
            ICollection<string> tableNames,
            Options options,
            Action checkForAbort,
            bool ignoreParserErrors)
        {
          
            var databaseConnectionVisitor = new SchemaSourceVisitor<bool>(
                connection => IsConnectionStaticDataIdenticalToReferenceConnection(referenceDatabaseConnection, connection, tableNames, options, ignoreParserErrors),
                folder => true,
                folderPath => true,
                packagePath => true,
                (dbPackage, visitor) => dbPackage.AcceptToProxy(visitor));

            foreach (var schemaSource in schemaSources)
            {
                _log.Info(string.Format("Checking that {0} has the same static data as {1}.", schemaSource.Description, referenceDatabaseConnection.Description));
                if (!databaseConnectionVisitor.Visit(schemaSource))
                {
                    throw TerminatingException.New(CoreErrors.StaticDataIsNotIdentical, null, null, referenceDatabaseConnection.Description.ToString(), schemaSource.Description.ToString());
                }
                checkForAbort();
            }
        }

        /// <summary>
        /// Static data is not ignored here, so a database target is compared with the reference
        /// folder including its static data.
        /// </summary>
        private bool IsConnectionIdenticalToReferenceScriptsFolder(string referenceScriptsFolderPath, DatabaseConnection databaseConnection, string filterFilePath, Options options, bool ignoreAdditional, bool ignoreParserErrors)
        {
            bool ignoreStaticData = false;
            return _schemaEqualityChecker.IsScriptsFolderIdenticalToDatabase(referenceScriptsFolderPath, databaseConnection, filterFilePath, options, ignoreStaticData, ignoreAdditional, ignoreParserErrors);
        }

        /// <summary>
        /// An in-memory scripts folder has no path, so it is written to its own temporary folder
        /// that exists only for this comparison.
        /// </summary>
        private bool IsScriptsFolderIdenticalToReferenceScriptsFolder(string referenceScriptsFolderPath, ScriptsFolder scriptsFolder, string filterFilePath, Options options, bool ignoreAdditional, bool ignoreParserErrors)
        {
            using (var folder = _temporaryFolderFactory.CreateFolder())
            {
                _fileSystem.WriteFilesToDisk(folder.FullPath, scriptsFolder.Files);
                return _schemaEqualityChecker.IsScriptsFolderIdenticalToScriptsFolder(
                    referenceScriptsFolderPath,
                    folder.FullPath,
                    filterFilePath, options, ignoreAdditional, ignoreParserErrors);
            }
        }

        private bool IsScriptsFolderPathIdenticalToReferenceScriptsFolder(string referenceScriptsFolderPath, ScriptsFolderPath scriptsFolderPath, string filterFilePath, Options options, bool ignoreAdditional, bool ignoreParserErrors)
        {
            return _schemaEqualityChecker.IsScriptsFolderIdenticalToScriptsFolder(
                referenceScriptsFolderPath,
                scriptsFolderPath.Path,
                filterFilePath, options, ignoreAdditional, ignoreParserErrors);
        }

        /// <summary>
        /// A package is compared by its file path against the reference folder.
        /// </summary>
        private bool IsPackageIdenticalToReferenceScriptsFolder(string referenceScriptsFolderPath, PackageFilePath packageFilePath, string filterFilePath, Options options, bool ignoreAdditional, bool ignoreParserErrors)
        {
            return _schemaEqualityChecker.IsScriptsFolderIdenticalToPackage(
                referenceScriptsFolderPath,
                packageFilePath.Path,
                filterFilePath, options, ignoreAdditional, ignoreParserErrors);
        }

        /// <summary>
        /// Compares the listed tables' data between two live databases, with the preferred target
        /// database as the reference.
        /// </summary>
        private bool IsConnectionStaticDataIdenticalToReferenceConnection(DatabaseConnection referenceDatabaseConnection, DatabaseConnection databaseConnection, ICollection<string> tableNames, Options options, bool ignoreParserErrors)
        {
            return _schemaEqualityChecker.IsDatabaseStaticDataIdenticalToDatabaseStaticData(
                referenceDatabaseConnection, databaseConnection, tableNames, options, ignoreParserErrors);
        }
    }
}
