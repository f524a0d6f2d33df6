/*
 * Contract for updating a database from a scripts folder, either with or without warnings, and for
 * cleaning an existing database.
 */
using ZalriLio.DLMAutomation.Compare.Projects;
using ZalriLio.DLMAutomation.Compare.SchemaValidation;
using ZalriLio.DLMAutomation.Shared.Domain;

namespace ZalriLio.DLMAutomation.Compare.Compare
{
    internal interface ISchemaUpdater
    {
        void UpdateFromScriptsFolder (string scriptsFolderPath,
            IDatabase database,
            CreateDatabaseParameters createDatabaseParameters);

        void UpdateFromScriptsFolderWithNoWarning (string scriptsFolderPath,
            IDatabase database,
            CreateDatabaseParameters createDatabaseParameters);

        /// <summary>
        /// Clean takes an ExistingDatabase rather than any IDatabase, together with compare options
        /// and a filter path.
        /// </summary>
        void Clean (ExistingDatabase database, string sqlCompareOptions, string filterFilePath);
    }
}
