/*
 * Normalizes SQL Server connection strings with SqlConnectionStringBuilder and reads single parts
 * back out of them. Build and both public Sanitize wrappers all end in the private Sanitize. That
 * method can strip the initial catalog, falls back to integrated security when no user ID is set,
 * and fills in a default application name. The Get methods reparse the given string on every call,
 * so a caller that holds only a connection string can recover its server, database and credential.
 */
using System;
using System.Data.SqlClient;
using ZalriLio.DLMAutomation.Shared;
using ZalriLio.DLMAutomation.Shared.Extensions;
using ZalriLio.DLMAutomation.Shared.Security;

namespace ZalriLio.DLMAutomation.Compare.SchemaSources
{
    internal static class ConnectionStringHelper
    {
        /// <summary>
        /// Keeps any initial catalog, so the result still names one database.
        /// </summary>
        public static string SanitizeDatabaseConnectionString(string connectionString)
        {
            return Sanitize(connectionString, false);
        }

        /// <summary>
        /// Drops any initial catalog, so the result targets the server as a whole.
        /// </summary>
        public static string SanitizeDatabaseServerConnectionString(string connectionString)
        {
            return Sanitize(connectionString, true);
        }

        /// <summary>
        /// An empty or whitespace catalog counts as no database, and the result is then sanitized
        /// as a server string. A null credential means integrated security.
        /// </summary>
        public static string Build(string dataSource, string initialCatalog, SQLCredential sqlServerCredential = null)
        {
            var builder = new SqlConnectionStringBuilder {DataSource = dataSource};

            var hasDatabase = !string.IsNullOrWhiteSpace(initialCatalog);
            if (hasDatabase)
                builder.InitialCatalog = initialCatalog;

            if (sqlServerCredential == null)
                builder.IntegratedSecurity = true;
            else
            {
                builder.UserID = sqlServerCredential.UserName;
                // The builder stores the password only as plain text, so the secure password is
                // converted first.
                builder.Password = sqlServerCredential.Password.ConvertToString();
            }

            // Example: Build("srv", "", null) sets hasDatabase to false, so Sanitize removes any
            // catalog and keeps Integrated Security=True.
            return Sanitize(builder.ConnectionString, !hasDatabase);
        }

        public static string GetDataSource(string connectionString)
        {
            return new SqlConnectionStringBuilder(connectionString).DataSource;
        }

        public static string GetInitialCatalog(string connectionString)
        {
            return new SqlConnectionStringBuilder(connectionString).InitialCatalog;
        }

        /// <summary>
        /// Returns null for integrated security, a missing user ID or a null password. Otherwise it
        /// wraps the user ID and the password, converted to a secure string, into a credential.
        /// </summary>
        public static SQLCredential GetSQLServerCredential(string connectionString)
        {
            var connectionStringBuilder = new SqlConnectionStringBuilder(connectionString);
            var userId = connectionStringBuilder.UserID;
            var password = connectionStringBuilder.Password;
            return connectionStringBuilder.IntegratedSecurity || string.IsNullOrEmpty(userId) || password == null
                ? null
                : new SQLCredential(userId, password.ConvertToSecureString());
        }

        /// <summary>
        /// Parse failures from the builder are rethrown as an ArgumentException with a fixed
        /// message, which is the exception DatabaseConnection.TryGetConnection catches.
        /// </summary>
        private static string Sanitize(string connectionString, bool excludeInitialCatalog)
        {
            SqlConnectionStringBuilder builder;
            try
            {
                builder = new SqlConnectionStringBuilder(connectionString);
            }
            catch (ArgumentException e)
            {
                throw new ArgumentException("Invalid connection string.", e);
            }

            if (excludeInitialCatalog && !string.IsNullOrWhiteSpace(builder.InitialCatalog))
                builder.Remove("Initial Catalog");

            // With no user ID, any leftover password is dropped and integrated security is forced
            // on, so a password never stays without a user.
            if (string.IsNullOrWhiteSpace(builder.UserID))
            {
                builder.Remove("User ID");
                builder.Remove("Password");
                builder.IntegratedSecurity = true;
            }

            // An application name equal to the builder's own default counts as unset and is
            // replaced, so only a name someone chose is kept.
            if (string.IsNullOrWhiteSpace(builder.ApplicationName) || builder.ApplicationName == GetDefaultDotNetApplicationName())
                builder.ApplicationName = DefaultApplicationName;

            return builder.ConnectionString;
        }

        /// <summary>
        /// Reads the default application name from an empty builder instead of hardcoding it.
        /// </summary>
        private static string GetDefaultDotNetApplicationName()
        {
            return new SqlConnectionStringBuilder("").ApplicationName;
        }

        internal const string DefaultApplicationName = "Zalrilio DLM Automation";
    }
}
