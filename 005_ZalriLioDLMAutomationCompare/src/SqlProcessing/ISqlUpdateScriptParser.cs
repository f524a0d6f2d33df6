/*
 * Contract splitting an update SQL script into a read-only list of strings.
 */
using System.Collections.Generic;

namespace ZalriLio.DLMAutomation.Compare.SqlProcessing
{
    public interface ISqlUpdateScriptParser
    {
        IReadOnlyList<string> Parse (string updateSql);
    }
}
