/*
 * Brings a target database into line with a schema source in one pass. After validating the
 * target, it turns the options text into compare options, picks a filter, compares source with
 * target to get an update script and warnings, aborts on warnings, runs the script and reports
 * usage. There is no stored script and no schema check before or after; the script is generated
 * and applied in the same call and returned with the warnings.
 */
using ZalriLio.DLMAutomation.Compare.Compare;
using ZalriLio.DLMAutomation.Compare.Filters;
using ZalriLio.DLMAutomation.Compare.Domain;
using ZalriLio.DLMAutomation.Compare.SqlProcessing;
using ZalriLio.DLMAutomation.Shared;
using ZalriLio.DLMAutomation.Shared.FUR;
using ZalriLio.DLMAutomation.Shared.Logging;
using ZalriLio.DLMAutomation.Compare.Validation;
using ZalriLio.DLMAutomation.Shared.Sql;
using ZalriLio.DLMAutomation.Shared.OS.Temp;
using ZalriLio.DLMAutomation.Compare.SchemaSources;
using Options = ZalriLio.DLMAutomation.Compare.Domain.Options;
using ZalriLio.DLMAutomation.Shared.Errors;
using ZalriLio.DLMAutomation.Shared.Domain;
#pragma warning disable 618


namespace ZalriLio.DLMAutomation.Compare.Commands
{
    internal class DatabaseSchemaSynchronizer : IDatabaseSchemaSynchronizer
    {
        private readonly ICompareUpdateGenerator _compareUpdateGenerator;
        private readonly ISqlExecutor _sqlExecutor;
        private readonly ILog _log;
        private readonly IFilterProvider _filterProvider;
        private readonly ISqlCompareOptionsParser _sqlCompareOptionsParser;
        private readonly IDatabaseConnectionValidator _databaseConnectionValidator;
        private readonly IProductUsageReporter _productUsageReporter;

        public DatabaseSchemaSynchronizer(ICompareUpdateGenerator compareUpdateGenerator,
                                          ISqlExecutor sqlExecutor, ILog log, IFilterProvider filterProvider,
                                          ISqlCompareOptionsParser sqlCompareOptionsParser,
                                          IDatabaseConnectionValidator databaseConnectionValidator,
                                          IProductUsageReporter productUsageReporter)
        {
            // Every dependency is checked for null at construction, so a missing one fails here
            // rather than on first use.
            Guard.ArgumentNotNull(compareUpdateGenerator, nameof(compareUpdateGenerator));
            Guard.ArgumentNotNull(sqlExecutor, nameof(sqlExecutor));
            Guard.ArgumentNotNull(log, nameof(log));
            Guard.ArgumentNotNull(filterProvider, nameof(filterProvider));
            Guard.ArgumentNotNull(sqlCompareOptionsParser, nameof(sqlCompareOptionsParser));
            Guard.ArgumentNotNull(databaseConnectionValidator, nameof(databaseConnectionValidator));
            Guard.ArgumentNotNull(productUsageReporter, nameof(productUsageReporter));

            _compareUpdateGenerator = compareUpdateGenerator;
            _sqlExecutor = sqlExecutor;
            _log = log;
            _filterProvider = filterProvider;
            _sqlCompareOptionsParser = sqlCompareOptionsParser;
            _databaseConnectionValidator = databaseConnectionValidator;
            _productUsageReporter = productUsageReporter;
        }

        /// <summary>
        /// Compares the source with the target database, stops on warnings at or above
        /// abortOnWarningLevel before anything is changed, then runs the update script on the
        /// target. Static data goes along only from a scripts folder.
        /// </summary>
        public DatabaseSyncResult SyncSchema(ISchemaSource schemaSource, DatabaseConnection target, string filterPath,
            string sqlCompareOptions, TransactionIsolationLevel transactionIsolationLevel, bool ignoreStaticData,
            bool ignoreAdditional, WarningSeverity abortOnWarningLevel, int queryBatchTimeout, bool ignoreParserErrors)
        {
            // "Target" is the label the validator receives for this connection.
            _databaseConnectionValidator.Validate(target, "Target");

            // User options are parsed on top of Options.Default. When parser errors are to be
            // ignored, ThrowOnFileParseFailed is then removed, so files that fail to parse do not
            // stop the comparison.
            var options = _sqlCompareOptionsParser.ParseSqlCompareOptionsParameter(sqlCompareOptions, Options.Default);
            if (ignoreParserErrors)
            {
                options = options.Without("ThrowOnFileParseFailed");
            }

            var filter = _filterProvider.SelectFilter(schemaSource, filterPath);
            // Static data goes along only when it is not ignored and the visitor reports a scripts
            // folder: a scripts folder with ignoreStaticData false gives true, and any other
            // source gives false.
            var includeStaticData = !ignoreStaticData && SchemaSourceVisitor.IsAScriptsFolder.Visit(schemaSource);

            _log.Info($"Comparing {schemaSource.Description} to {target.Description}.");
            var compareOutput = _compareUpdateGenerator.GetUpdateFrom(schemaSource, target, filter, options,
                transactionIsolationLevel, includeStaticData, ignoreAdditional, ignoreParserErrors);

            // Warnings are checked against abortOnWarningLevel, with the target passed along,
            // before the script touches the database.
            new WarningsAborter(abortOnWarningLevel).AbortIfWarningsAboveMinimum(compareOutput.Warnings, target);

            _log.Info($"Applying update script to {target.Description}.");
            // The generated statements run with queryBatchTimeout, and each info message the
            // executor raises is written to the log.
            _sqlExecutor.ApplySqlScript(target, compareOutput.UpdateSql, queryBatchTimeout, message => _log.Info(message));
            _log.Info($"Updates to {target.Description} were deployed.");

            _productUsageReporter.ReportProductUsage(ProductUsageType.SyncDatabase);
            // Usage is reported only after the script has run; the result holds the script and
            // warnings that were used.
            return new DatabaseSyncResult(compareOutput.UpdateSql, compareOutput.Warnings);
        }
    }
}
