using ZalriLio.DLMAutomation.Compare.Domain.Projects;
using ZalriLio.DLMAutomation.Compare.SchemaValidation;
using ZalriLio.DLMAutomation.Compare.Domain;
using ZalriLio.DLMAutomation.Shared.Domain;

namespace ZalriLio.DLMAutomation.Compare.Compare
{
    internal partial class SchemaUpdater
    {
        /// <summary>
        /// Makes the update script from the scripts folder to the database and runs it there. The
        /// validation options keep tSQLt objects, so tests deployed with a schema run.
        /// </summary>
        private void PerformUpdate(string scriptsFolderPath, IDatabase database, string sqlCompareOptions,
            TransactionIsolationLevel transactionIsolationLevel, string filterFilePath, int timeout, bool ignoreParserErrors)
        {
            var options = _sqlCompareOptionsParser.ParseSqlCompareOptionsParameter(sqlCompareOptions, Options.DefaultScriptFolderValidationOptions);
            if (ignoreParserErrors)
            {
                options = options.Without("ThrowOnFileParseFailed");
            }

            var source = new ScriptsFolderPath(scriptsFolderPath);
            var filter = _filterProvider.SelectFilter(source, filterFilePath);
            var compareOutput = _compareUpdateGenerator.GetUpdateFrom(source, database.DatabaseConnection, filter, options,
                transactionIsolationLevel, false, false, ignoreParserErrors);

            _sqlExecutor.ApplySqlScript(database.DatabaseConnection, compareOutput.UpdateSql, timeout, message => _log.Verbose(message));
        }
    }
}
