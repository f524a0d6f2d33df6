/*
 * Contract for asking whether a named table or view exists in a given schema on a connection.
 */
using System.Data.SqlClient;
using ZalriLio.Versioning.Core.Connections;

namespace ZalriLio.Versioning.Core.VersioningProjectMigrations
{
    public interface IDatabaseObjectExistenceChecker
    {
        bool DoesTableExist(
            DatabaseConnectionInfo connProperties,
            string schemaName,
            string tableName);

        /// <summary>
        /// Takes the view's name in the parameter called tableName.
        /// </summary>
        bool DoesViewExist(
            DatabaseConnectionInfo connProperties,
            string schemaName,
            string tableName);
    }
}
