/*
 * Contract of boolean checks comparing a reference scripts folder with a live database, another
 * scripts folder or a package file, plus a static-data check between two databases; every check
 * takes compare options and a parser-error flag.
 */
using System.Collections.Generic;
using ZalriLio.DLMAutomation.Compare.Domain;
using ZalriLio.DLMAutomation.Compare.SchemaSources;

namespace ZalriLio.DLMAutomation.Compare.Compare
{
    public interface ISchemaEqualityChecker
    {
        /// <summary>
        /// Among the scripts-folder checks, only this one has a static data flag; the folder and
        /// package variants leave it out.
        /// </summary>
        bool IsScriptsFolderIdenticalToDatabase (
            string referenceScriptsFolderPath,
            DatabaseConnection databaseConnection,
            string filterFilePath,
            Options options,
            bool includeStaticData,
            bool ignoreAdditional,
            bool ignoreParserErrors);

        bool IsScriptsFolderIdenticalToScriptsFolder (
            string referenceScriptsFolderPath,
            string scriptsFolderPath,
            string filterFilePath,
            Options options,
            bool ignoreAdditional,
            bool ignoreParserErrors);

        /// <summary>
        /// The package is given as a file path, where the database variant takes a live connection.
        /// </summary>
        bool IsScriptsFolderIdenticalToPackage (
            string referenceScriptsFolderPath,
            string packageFilePath,
            string filterFilePath,
            Options options,
            bool ignoreAdditional,
            bool ignoreParserErrors);

        /// <summary>
        /// Compares static data only for the named tables between two connections, and takes no
        /// filter path.
        /// </summary>
        bool IsDatabaseStaticDataIdenticalToDatabaseStaticData (
            DatabaseConnection referenceDatabaseConnection,
            DatabaseConnection databaseConnection,
            ICollection<string> tableNames,
            Options options,
            bool ignoreParserErrors);
    }
}
