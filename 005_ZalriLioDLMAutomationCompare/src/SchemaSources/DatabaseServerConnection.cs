/*
 * Represents a server connection with no specific database. Its connection string is sanitized as
 * a server string, so any initial catalog is removed. It can be built from a server and
 * credential, from an existing DatabaseConnection, or from a raw string. The server name and
 * credential are reparsed from the stored string on each access, and ConnectionString returns it
 * in a GuardedString whose masked form replaces the password.
 */
using System;
using System.Data.SqlClient;
using ZalriLio.DLMAutomation.Shared;
using ZalriLio.DLMAutomation.Shared.Extensions;
using ZalriLio.DLMAutomation.Shared.Security;
using ZalriLio.DLMAutomation.Shared.Sql;

namespace ZalriLio.DLMAutomation.Compare.SchemaSources
{
    [Serializable]
    public sealed class DatabaseServerConnection : IHaveConnectionString
    {
        private readonly string _connectionString;

        public string ServerInstance
        {
            get { return ConnectionStringHelper.GetDataSource(_connectionString); }
        }

        public SQLCredential SQLServerCredential
        {
            get { return ConnectionStringHelper.GetSQLServerCredential(_connectionString); }
        }

        /// <summary>
        /// Passing null as the catalog makes Build treat this as server-level, and a null
        /// credential selects integrated security.
        /// </summary>
        public DatabaseServerConnection(string serverInstance, SQLCredential sqlServerCredential)
        {
            Guard.ArgumentNotNull(serverInstance, "serverInstance");
            
            _connectionString = ConnectionStringHelper.Build(serverInstance, null, sqlServerCredential);
        }

        /// <summary>
        /// Uses the unmasked string so the real password carries over, while the catalog is
        /// stripped.
        /// </summary>
        public DatabaseServerConnection(DatabaseConnection databaseConnection)
        {
            Guard.ArgumentNotNull(databaseConnection, "databaseConnection");

            _connectionString = ConnectionStringHelper.SanitizeDatabaseServerConnectionString(databaseConnection.ConnectionString.UnmaskedValue);
        }

        public DatabaseServerConnection(string connectionString)
        {
            Guard.ArgumentNotNull(connectionString, "connectionString");

            _connectionString = ConnectionStringHelper.SanitizeDatabaseServerConnectionString(connectionString);
        }

        public GuardedString ConnectionString
        {
            get
            {
                // No credential means no password to mask, so one string serves as both values.
                if (SQLServerCredential == null)
                    return new GuardedString(_connectionString);

                var maskedBuilder = new SqlConnectionStringBuilder(_connectionString) {Password = "********"};
                return new GuardedString(_connectionString, maskedBuilder.ToString());

            }
        }

        public override string ToString()
        {
            return $"server '{ServerInstance}'";
        }
    }
}
