using System.Linq;
using System.Text.RegularExpressions;
using ZalriLio.DLMAutomation.Compare.Domain.Projects;
using System.Collections.Generic;
using System;
using System.IO;

namespace ZalriLio.DLMAutomation.Compare.SchemaSources
{
    internal class StaticDataTableNameProvider : IStaticDataTableNameProvider
    {
        /// <summary>
        /// Matches "Data\&lt;name&gt;_Data.sql" (or "Data/..." where the folder's keys use that
        /// separator) case-insensitively and captures only &lt;name&gt;; the dot is unescaped so
        /// any character fits there.
        /// </summary>
        private static readonly Regex StaticDataFileNamePattern = new Regex(@"(?<=^Data[\\/])[^\\/]*(?=_Data.sql$)", RegexOptions.IgnoreCase);

        public IEnumerable<string> GetStaticDataTableNames(ScriptsFolder scriptsFolder)
        {
            var allFiles = scriptsFolder.Files;
            return allFiles.Keys
                .Select(key => StaticDataFileNamePattern.Match(key))
                .Where(match => match.Success)
                .Select(match => match.Value) // "FooSchema\MyTable"
                .Select(fileName => Path.Combine("Tables", fileName + ".sql"))
                .Where(fileName => allFiles.ContainsKey(fileName))
                .Select(fileName => allFiles[fileName].GetTableNameFromFileContents())
                .Where(tableName => tableName != null);
        }

        public IEnumerable<string> GetStaticDataFilePathsFromTableNames(IReadOnlyDictionary<string, byte[]> scriptsFolderFiles, IEnumerable<string> tableNames)
        {
            // A set gives fast lookups and enumerates the input only once, not once per file.
            tableNames = tableNames as ISet<string> ?? new HashSet<string>(tableNames); // Materialize enumerate before passing to nested Where

            // Only keys under "Tables" and the separator are considered, and the data path is
            // derived from the table file name, not from the table name.
            return scriptsFolderFiles.Where(pathPayload => pathPayload.Key.StartsWith("Tables" + Path.DirectorySeparatorChar))
                .Where(pathPayload => tableNames.Contains(pathPayload.Value.GetTableNameFromFileContents()))
                .Select(pathPayload => Path.GetFileNameWithoutExtension(pathPayload.Key))
                .Select(name => Path.Combine("Data", name + "_Data.sql"));
        }

        public string GetStaticDataFilePathFromTableName(IReadOnlyDictionary<string, byte[]> scriptsFolderFiles, string tableName)
        {
            return scriptsFolderFiles.Where(pathPayload => pathPayload.Key.StartsWith("Tables" + Path.DirectorySeparatorChar))
                .Where(pathPayload => tableName.Equals(pathPayload.Value.GetTableNameFromFileContents()))
                .Select(pathPayload => Path.GetFileNameWithoutExtension(pathPayload.Key))
                .Select(name => Path.Combine("Data", name + "_Data.sql"))
                .FirstOrDefault();
        }
    }
}
