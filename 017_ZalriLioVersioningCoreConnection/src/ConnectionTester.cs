using System;
using System.Data.SqlClient;
using System.Threading;
using System.Threading.Tasks;
using log4net;

namespace ZalriLio.Versioning.Core.Connections
{
    internal sealed class ConnectionTester : IConnectionTester
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(ConnectionTester));

        /// <summary>
        /// Either database may not exist yet, so each server is tried without its catalog.
        /// </summary>
        public async Task<bool> TestConnectionsAsync(DatabaseConnectionInfo connPropertiesTarget, DatabaseConnectionInfo connPropertiesShadow, CancellationToken token)
        {
            // The shadow is tried only if the target connects, so a failed target returns false
            // without a second attempt.
            return await TestConnectionAsync(connPropertiesTarget.ConnectionStringNoInitCatalog, token)
                && await TestConnectionAsync(connPropertiesShadow.ConnectionStringNoInitCatalog, token);
        }

        public async Task<bool> TestConnectionAsync(string connectionString, CancellationToken token)
        {
            try
            {
                using (var connection = new SqlConnection(connectionString))
                {
                    await connection.OpenAsync(token);
                    return true;
                }
            }
            catch (Exception ex) when (ex is SqlException || ex is InvalidOperationException || ex is ArgumentException)
            {
                // Only an unreachable server, a failed open or a malformed connection string
                // become false. Other exceptions, cancellation included, propagate.
                Log.Debug("Connection test failed", ex);
                return false;
            }
        }
    }
}
