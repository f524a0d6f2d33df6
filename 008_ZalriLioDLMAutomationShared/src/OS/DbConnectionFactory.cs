/*
 * Opens SQL Server connections and can forward the server's informational messages to a callback.
 * Both public methods share Open, which lets each one prepare the connection before it opens. The
 * message handler is therefore in place before Open is called, not added afterwards.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace ZalriLio.DLMAutomation.Shared.OS
{
    internal sealed class DbConnectionFactory : IDbConnectionFactory
    {
        public IDbConnection OpenConnection(string connectionString, Action<string> onInfoMessageAction)
        {
            Guard.ArgumentNotNull(onInfoMessageAction, nameof(onInfoMessageAction));

            // Only the message text is passed on, not the error numbers or source of the event.
            return Open(connectionString, connection => connection.InfoMessage += (sender, e) => onInfoMessageAction(e.Message));
        }

        public IDbConnection OpenConnection(string connectionString)
        {
            return Open(connectionString, connection => { });
        }

        /// <summary>
        /// A connection that fails to open is disposed before the error goes on to the caller.
        /// </summary>
        private static IDbConnection Open(string connectionString, Action<SqlConnection> prepare)
        {
            Guard.ArgumentNotNull(connectionString, nameof(connectionString));

            // A malformed connection string throws here, before there is anything to dispose, and
            // the error goes straight to the caller.
            var connection = new SqlConnection(connectionString);
            try
            {
                prepare(connection);
                connection.Open();
                return connection;
            }
            catch
            {
                connection.Dispose();
                throw;
            }
        }
    }
}
