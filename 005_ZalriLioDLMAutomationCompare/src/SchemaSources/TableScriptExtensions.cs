using System.IO;
using System.Linq;
using System.Text;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace ZalriLio.DLMAutomation.Compare.SchemaSources
{
    internal static class TableScriptExtensions
    {
        /// <summary>
        /// The name of the first table a script creates, as [schema].[table] (dbo when the script
        /// names none), or null when it creates no table or does not parse.
        /// </summary>
        public static string GetTableNameFromFileContents(this byte[] fileContents)
        {
            string script;
            using (var reader = new StreamReader(new MemoryStream(fileContents), Encoding.UTF8, true))
            {
                script = reader.ReadToEnd();
            }

            var fragment = new TSql160Parser(false).Parse(new StringReader(script), out var errors);
            if (errors.Count != 0)
            {
                return null;
            }
            var createTable = (fragment as TSqlScript)?.Batches.SelectMany(batch => batch.Statements)
                .OfType<CreateTableStatement>().FirstOrDefault();
            if (createTable == null)
            {
                return null;
            }
            var name = createTable.SchemaObjectName;
            return $"[{(name.SchemaIdentifier?.Value ?? "dbo").Replace("]", "]]")}].[{name.BaseIdentifier.Value.Replace("]", "]]")}]";
        }
    }
}
