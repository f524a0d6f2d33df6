using System.Collections.Generic;
using System.Data.SqlClient;

namespace ZalriLio.Shared.SQL.Server
{
    /// <summary>
    /// A SQL Server instance and the login used to reach it. A null user name means Windows
    /// authentication.
    /// </summary>
    public class SQLServer
    {
        private static readonly string[] s_SystemDatabases = { "master", "model", "msdb", "tempdb" };

        public SQLServer(bool integratedSecurity, string serverName, string userName, string password)
        {
            IntegratedSecurity = integratedSecurity;
            ServerName = serverName;
            UserName = userName;
            Password = password;
        }

        public bool IntegratedSecurity { get; private set; }

        public string ServerName { get; private set; }

        public string UserName { get; private set; }

        public string Password { get; private set; }

        /// <summary>
        /// A null or empty user name gives Windows authentication; a timeout below zero keeps the
        /// provider's default. The suffix is appended to the application name the server sees.
        /// </summary>
        public static string GetConnectionString(string serverName, string databaseName, string userName, string password,
            string applicationNameSuffix, int connectionTimeout)
        {
            var builder = new SqlConnectionStringBuilder();
            builder.DataSource = serverName ?? string.Empty;
            if (!string.IsNullOrEmpty(databaseName))
            {
                builder.InitialCatalog = databaseName;
            }
            if (string.IsNullOrEmpty(userName))
            {
                builder.IntegratedSecurity = true;
            }
            else
            {
                builder.UserID = userName;
                builder.Password = password ?? string.Empty;
            }
            builder.ApplicationName = builder.ApplicationName + (applicationNameSuffix ?? string.Empty);
            if (connectionTimeout >= 0)
            {
                builder.ConnectTimeout = connectionTimeout;
            }
            return builder.ConnectionString;
        }

        public string GetConnectionString(string databaseName, int connectionTimeout)
        {
            return GetConnectionString(ServerName, databaseName, IntegratedSecurity ? null : UserName, Password, null, connectionTimeout);
        }

        /// <summary>
        /// Reads the server's product version, e.g. 15.0.2000.5 for SQL Server 2019.
        /// </summary>
        public SQLServerVersion GetVersion()
        {
            using (var connection = new SqlConnection(GetConnectionString(null, -1)))
            using (var command = new SqlCommand("SELECT CAST(SERVERPROPERTY('ProductVersion') AS nvarchar(128))", connection))
            {
                connection.Open();
                return SQLServerVersion.Parse((string)command.ExecuteScalar());
            }
        }

        /// <summary>
        /// Lists the server's databases with their state; with excludeSystemDatabases the four
        /// system databases are left out. A timeout below zero keeps the provider's default.
        /// </summary>
        public IList<SQLDatabase> GetDatabasesEx(bool excludeSystemDatabases, int connectionTimeout)
        {
            var databases = new List<SQLDatabase>();
            using (var connection = new SqlConnection(GetConnectionString(null, connectionTimeout)))
            using (var command = new SqlCommand("SELECT name, state FROM sys.databases ORDER BY name", connection))
            {
                connection.Open();
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        string name = reader.GetString(0);
                        if (excludeSystemDatabases && System.Array.IndexOf(s_SystemDatabases, name.ToLowerInvariant()) >= 0)
                        {
                            continue;
                        }
                        databases.Add(new SQLDatabase(name, SQLDatabase.StatusFromState(reader.GetByte(1))));
                    }
                }
            }
            return databases;
        }
    }
}
