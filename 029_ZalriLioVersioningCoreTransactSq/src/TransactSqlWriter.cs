/*
 * Turns ScriptDom fragments into T-SQL text in two ways: regenerating the script from the syntax
 * tree with a generator chosen and versioned for a SqlDsp, or replaying the fragment's token
 * stream. The string and file overloads that take no SqlDsp both go through WriteFragmentToStream,
 * which always closes the writer it is given.
 */
using System.IO;
using System.Text;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using ZalriLio.Versioning.Engine.Api.TransactSql;
using ZalriLio.Versioning.Engine.Core.TransactSqlValidation.Writing;

namespace ZalriLio.Versioning.Core.TransactSql
{
    internal sealed class TransactSqlWriter : ITransactSqlWriter
    {
        private readonly IScriptGeneratorFactory _scriptGeneratorFactory;
        private readonly ISqlVersionRetriever _sqlVersionRetriever;

        public TransactSqlWriter(IScriptGeneratorFactory scriptGeneratorFactory, ISqlVersionRetriever sqlVersionRetriever)
        {
            _scriptGeneratorFactory = scriptGeneratorFactory;
            _sqlVersionRetriever = sqlVersionRetriever;
        }

        /// <summary>
        /// Output comes from the syntax tree rather than the original tokens, so layout can differ
        /// from the source; semicolon terminators are always turned on.
        /// </summary>
        public string WriteFragmentToString(TSqlFragment fragment, SqlDsp sqlDsp)
        {
            var scriptGenerator = _scriptGeneratorFactory.GetScriptGenerator(sqlDsp);
            scriptGenerator.Options.SqlVersion = _sqlVersionRetriever.GetSqlVersion(sqlDsp);
            scriptGenerator.Options.IncludeSemicolons = true;
            string script;
            scriptGenerator.GenerateScript(fragment, out script);
            return script;
        }

        public string WriteFragmentToString(TSqlFragment fragment)
        {
            using (var sqlFragmentToString = new StringWriter())
            {
                WriteFragmentToStream(fragment, sqlFragmentToString);
                return sqlFragmentToString.ToString();
            }
        }

        public void WriteFragmentToFile(TSqlFragment fragment, FileInfo migrationFile)
        {
            // Passing false overwrites any existing file, and Encoding.UTF8 makes the StreamWriter
            // emit a byte order mark.
            using (var sr = new StreamWriter(migrationFile.FullName, false, Encoding.UTF8))
            {
                WriteFragmentToStream(fragment, sr);
            }
        }

        /// <summary>
        /// Writes each token's Text in order; whitespace and comments are tokens too, so the parsed
        /// text is reproduced as it was.
        /// </summary>
        public void WriteFragmentToStream(TSqlFragment fragment, TextWriter writer)
        {
            try
            {
                foreach (var scriptTokenStreamToken in fragment.ScriptTokenStream)
                {
                    writer.Write(scriptTokenStreamToken.Text);
                }
            }
            finally
            {
                // Closes the writer even if writing fails, so callers cannot keep using it;
                // WriteFragmentToString still reads its StringWriter afterwards, since that buffer
                // stays readable once closed.
                writer.Close();
            }
        }
    }
}
