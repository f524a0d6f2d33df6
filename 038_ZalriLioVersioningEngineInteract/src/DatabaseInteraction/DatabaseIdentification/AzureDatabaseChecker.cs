/*
 * Decides whether a target is Azure SQL in one of two ways: from the project's platform value
 * alone, or by querying the live server's engine edition. The two overloads never call each other.
 */
using System;
using System.Data.SqlClient;
using ZalriLio.Versioning.Engine.Api.TransactSql;

namespace ZalriLio.Versioning.Engine.Core.DatabaseInteraction.DatabaseIdentification
{
    internal sealed class AzureDatabaseChecker : IAzureDatabaseChecker
    {
        /// <summary>
        /// SERVERPROPERTY('EngineEdition') values of Azure SQL Database, Azure Synapse Analytics and
        /// its serverless pool.
        /// </summary>
        private static readonly int[] AzureEngineEditions = { 5, 6, 11 };

        public bool IsDatabaseAzure(SqlDsp sqlDsp)
        {
            return sqlDsp == SqlDsp.SqlAzure;
        }

        public bool IsDatabaseAzure(string connectionString)
        {
            // Every call opens and disposes a new connection, so each check costs a round trip to
            // the server.
            using (var connection = new SqlConnection(connectionString))
            using (var command = new SqlCommand("SELECT CAST(SERVERPROPERTY('EngineEdition') AS int)", connection))
            {
                connection.Open();
                // If the scalar comes back null, it converts to 0. Any edition missing from the
                // array makes IndexOf return -1, which gives false. Edition 5 gives index 0, which
                // gives true.
                return Array.IndexOf(AzureEngineEditions, Convert.ToInt32(command.ExecuteScalar())) >= 0;
            }
        }
    }
}
