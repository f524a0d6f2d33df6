/*
 * Builds the connection string for the compare step from a DatabaseConnection. The server comes
 * from the compare argument builder, and the database and credential come from the connection. The
 * string is assembled by hand rather than with SqlConnectionStringBuilder: the catalog and
 * password are quoted with their inner quotes doubled, pooling is off and the application name is
 * fixed.
 */
using System.Text;
using ZalriLio.DLMAutomation.Shared;
using ZalriLio.DLMAutomation.Shared.Extensions;

namespace ZalriLio.DLMAutomation.Compare.SchemaSources
{
    internal static class DatabaseConnectionExtensions
    {
        public static string GetCompareConnectionString(this DatabaseConnection databaseConnection)
        {
            Guard.ArgumentNotNull(databaseConnection, "databaseConnection");

            // The server text is derived from the full unmasked connection string, so it sees the
            // real credentials.
            var server = Compare.ArgumentsBuilder.GetCompareServerArgument(databaseConnection.ConnectionString.UnmaskedValue);
            var database = databaseConnection.Database;
            // Without a SQL credential the string uses SSPI integrated security instead of a user
            // and password.
            if (databaseConnection.SQLServerCredential == null)
                return BuildSqlCompareConnectionString(server, database, true);

            var userName = databaseConnection.SQLServerCredential.UserName;
            var password = databaseConnection.SQLServerCredential.Password.ConvertToString();
            return BuildSqlCompareConnectionString(server, database, false, userName, password);
        }

        private static string BuildSqlCompareConnectionString(string server, string database, bool useWindowsAuth, string userName = null, string password = null)
        {
            var builder = new StringBuilder();
            builder.Append("Data Source=");
            builder.Append(server);
            builder.Append(";initial catalog=");
            builder.Append('"');
            // Embedded double quotes are doubled so the value stays inside its quotes; for example
            // a"b is written as "a""b".
            builder.Append(database.IndexOf('"') >= 0 ? database.Replace("\"", @"""""") : database);
            builder.Append('"');
            builder.Append(";");
            if (useWindowsAuth)
            {
                builder.Append("Integrated security=SSPI;");
            }
            else
            {
                builder.Append("user id=");
                // The user name is appended unquoted, unlike the catalog and the password.
                builder.Append(userName);
                builder.Append("; password=\"");
                // The password gets the same quote doubling as the catalog.
                builder.Append(password.IndexOf('"') >= 0 ? password.Replace("\"", @"""""") : password);
                builder.Append('"');
            }
            builder.Append(";pooling=false");
            builder.Append(";application name=Zalrilio Software - DLM Automation;");
            return builder.ToString();
        }
    }
}
