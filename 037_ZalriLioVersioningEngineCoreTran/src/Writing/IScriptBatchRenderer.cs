/*
 * Declares rendering a parsed TSqlScript into a sequence of ParsedScriptBatch items;
 * ProgrammableObjectValidator copies that sequence into a list.
 */
using Microsoft.SqlServer.TransactSql.ScriptDom;
using ZalriLio.Versioning.Engine.Api.Validation;

namespace ZalriLio.Versioning.Engine.Core.TransactSqlValidation.Writing
{
    public interface IScriptBatchRenderer
    {
        System.Collections.Generic.IEnumerable<ParsedScriptBatch> RenderBatches(TSqlScript script);
    }
}
