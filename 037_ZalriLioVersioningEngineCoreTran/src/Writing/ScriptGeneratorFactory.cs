/*
 * Builds ScriptDom script generators for a SqlDsp target. GetScriptGenerator only picks the
 * generator class, while GetSqlScriptGeneratorWithOptions also applies a fixed compact formatting
 * profile. That profile takes its SqlVersion from the injected ISqlVersionRetriever, appends
 * semicolons, indents by two spaces, and turns off clause alignment and multi-line lists.
 * Unsupported SqlDsp values throw SqlDspUnsupportedException, either from the switch here or from
 * the retriever.
 */
using Microsoft.SqlServer.TransactSql.ScriptDom;
using ZalriLio.Versioning.Engine.Api.TransactSql;

namespace ZalriLio.Versioning.Engine.Core.TransactSqlValidation.Writing
{
    internal sealed class ScriptGeneratorFactory : IScriptGeneratorFactory
    {
        private readonly ISqlVersionRetriever _sqlVersionRetriever;

        public ScriptGeneratorFactory(ISqlVersionRetriever sqlVersionRetriever)
        {
            _sqlVersionRetriever = sqlVersionRetriever;
        }

        public SqlScriptGenerator GetSqlScriptGeneratorWithOptions(SqlDsp sqlDsp)
        {
            var gen = GetScriptGenerator(sqlDsp);
            gen.Options.IncludeSemicolons = true;
            // The version comes from the retriever rather than the generator class, so for
            // SqlAzure it resolves to Sql140, matching the generator chosen below.
            gen.Options.SqlVersion = _sqlVersionRetriever.GetSqlVersion(sqlDsp);
            // This setting and the alignment, multi-line and new-line flags after it are all off,
            // so each list and clause (FROM, WHERE, JOIN, ORDER BY and others) is written on the
            // statement's own line. Indentation then matters only where the generator still breaks
            // lines.
            gen.Options.AlignClauseBodies = false;
            gen.Options.AlignColumnDefinitionFields = false;
            gen.Options.AlignSetClauseItem = false;
            gen.Options.MultilineInsertSourcesList = false;
            gen.Options.MultilineInsertTargetsList = false;
            gen.Options.MultilineSelectElementsList = false;
            gen.Options.MultilineSetClauseItems = false;
            gen.Options.MultilineViewColumnsList = false;
            gen.Options.MultilineWherePredicatesList = false;
            gen.Options.NewLineBeforeCloseParenthesisInMultilineList = false;
            gen.Options.NewLineBeforeFromClause = false;
            gen.Options.NewLineBeforeGroupByClause = false;
            gen.Options.NewLineBeforeHavingClause = false;
            gen.Options.NewLineBeforeJoinClause = false;
            gen.Options.NewLineBeforeOffsetClause = false;
            gen.Options.NewLineBeforeOpenParenthesisInMultilineList = false;
            gen.Options.NewLineBeforeOrderByClause = false;
            gen.Options.NewLineBeforeOutputClause = false;
            gen.Options.NewLineBeforeWhereClause = false;
            gen.Options.IndentationSize = 2;
            gen.Options.IndentSetClause = false;

            return gen;
        }

        public SqlScriptGenerator GetScriptGenerator(SqlDsp sqlDsp)
        {
            // Each SQL Server value maps to the generator with the same version number. SqlAzure
            // differs only in engine type.
            switch (sqlDsp)
            {
                case SqlDsp.Sql100:
                    return new Sql100ScriptGenerator();
                case SqlDsp.Sql110:
                    return new Sql110ScriptGenerator();
                case SqlDsp.Sql120:
                    return new Sql120ScriptGenerator();
                case SqlDsp.Sql130:
                    return new Sql130ScriptGenerator();
                case SqlDsp.Sql140:
                    return new Sql140ScriptGenerator();
                case SqlDsp.SqlAzure:
                    // SqlAzure uses the 140 generator with the Azure engine type instead of a
                    // separate generator class.
                    return new Sql140ScriptGenerator(new SqlScriptGeneratorOptions { SqlEngineType = SqlEngineType.SqlAzure });
                default:
                    // The message embeds the enum value, so an undefined numeric SqlDsp appears as
                    // its number.
                    throw new SqlDspUnsupportedException(
                        string.Format("Unsupported SQL Version in script generator request ({0}).", sqlDsp));
            }
        }
    }
}
