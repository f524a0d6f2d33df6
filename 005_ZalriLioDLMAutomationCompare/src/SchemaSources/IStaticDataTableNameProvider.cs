/*
 * Contract for mapping between static data table names and scripts-folder file paths.
 */
using System.Collections.Generic;
using ZalriLio.DLMAutomation.Compare.Domain.Projects;

namespace ZalriLio.DLMAutomation.Compare.SchemaSources
{
    public interface IStaticDataTableNameProvider
    {
        /// <summary>
        /// File maps are keyed by path string with raw bytes as values; the plural lookup takes
        /// many table names, the singular one a single name.
        /// </summary>
        IEnumerable<string> GetStaticDataTableNames (ScriptsFolder scriptsFolder);

        IEnumerable<string> GetStaticDataFilePathsFromTableNames (
            IReadOnlyDictionary<string, byte[]> scriptsFolderFiles,
            IEnumerable<string> tableNames);

        string GetStaticDataFilePathFromTableName (
            IReadOnlyDictionary<string, byte[]> scriptsFolderFiles,
            string tableName);
    }
}
