/*
 * Splits an update script into batches with the shared splitter and materialises them into a list.
 * A parse failure is rethrown as a terminating syntax error carrying the script and the parser's
 * message.
 */
using System.Collections.Generic;
using System.Linq;
using ZalriLio.DLMAutomation.Compare.Errors;
using ZalriLio.DLMAutomation.Shared.Errors;
using ZalriLio.DLMAutomation.Shared.ScriptExecution;

namespace ZalriLio.DLMAutomation.Compare.SqlProcessing
{
    internal class SqlUpdateScriptParser : ISqlUpdateScriptParser
    {
        public IReadOnlyList<string> Parse(string updateSql)
        {
            try
            {
                // Materialising inside the try means a parse error raised while the batches are
                // enumerated is also converted.
                return new ScriptBatchSplitter(updateSql).GetBatches().ToList();
            }
            catch (SqlParseException ex)
            {
                throw TerminatingException.New(CoreErrors.SyntaxErrorInUpdateScript, ex, updateSql, ex.Message);
            }
        }
    }
}
