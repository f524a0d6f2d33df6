/*
 * Takes the database name from Initial Catalog, strips that key so the connection opens on the
 * login's default database, and runs SELECT DB_ID on the name. DB_ID gives NULL for a name the
 * server does not know, which arrives as DBNull, so only a non-null id counts as existing.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using ZalriLio.DLMAutomation.Shared.OS;

namespace ZalriLio.DLMAutomation.Shared.Sql
{
    /// <summary>
    /// Asks the server whether the connection string's database is there. It connects without the
    /// database, since a connection to a missing one would fail to open.
    /// </summary>
    internal sealed class DatabaseExistenceChecker : IDatabaseExistenceChecker
    {
        private readonly IDbConnectionFactory _dbConnectionFactory;

        public DatabaseExistenceChecker(IDbConnectionFactory dbConnectionFactory)
        {
            Guard.ArgumentNotNull(dbConnectionFactory, nameof(dbConnectionFactory));

            _dbConnectionFactory = dbConnectionFactory;
        }

        public bool CheckDatabaseExists(string connectionString)
        {
            Guard.ArgumentNotNull(connectionString, nameof(connectionString));

            // Parsing throws ArgumentException on a malformed string; InitialCatalog is empty when
            // the key is absent.
            var builder = new SqlConnectionStringBuilder(connectionString);
            var databaseName = builder.InitialCatalog;
            builder.Remove("Initial Catalog");

            using (var connection = _dbConnectionFactory.OpenConnection(builder.ConnectionString))
            using (var command = connection.CreateCommand())
            {
                command.CommandText = "SELECT DB_ID(@databaseName)";
                var parameter = command.CreateParameter();
                parameter.ParameterName = "@databaseName";
                parameter.DbType = DbType.String;
                // Passed as a parameter, the name needs no quoting, whatever characters it holds.
                parameter.Value = databaseName;
                command.Parameters.Add(parameter);
                var databaseId = command.ExecuteScalar();
                return databaseId != null && databaseId != DBNull.Value;
            }
        }
    }
}
