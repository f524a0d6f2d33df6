/*
 * Builds command-line arguments for a compare tool from database connections and scripts folders,
 * appending them to a GuardedStringBuilder through extension methods. Each argument name carries a
 * suffix from GetSuffix, so the same helpers serve a first side, a second side or an unnumbered
 * argument. The server value is derived from the connection string by GetCompareServerArgument.
 * Only the password goes through the masked append.
 */
using System;
using System.Data.SqlClient;
using ZalriLio.DLMAutomation.Compare.SchemaSources;
using ZalriLio.DLMAutomation.Shared.Extensions;
using ZalriLio.DLMAutomation.Shared.Security;

namespace ZalriLio.DLMAutomation.Compare.Compare
{
    internal static class ArgumentsBuilder
    {
        public static GuardedStringBuilder AppendDatabaseArguments(this GuardedStringBuilder arguments,
            DatabaseConnection databaseConnection, ArgumentType order)
        {
            // Source and SingleSource both give "1", Target gives "2" and None gives an empty
            // suffix, so a Target connection yields "/server2:…" and "/database2:…".
            var suffix = GetSuffix(order);

            arguments
                .AppendUnmaskedArgument(string.Format("/server{0}:{1}", suffix, GetCompareServerArgument(databaseConnection.ConnectionString.UnmaskedValue)))
                .AppendUnmaskedArgument(string.Format("/database{0}:{1}", suffix, databaseConnection.Database));

            // Username and password are added only when a SQL Server credential is present;
            // without one, no login arguments are emitted.
            if (databaseConnection.SQLServerCredential != null)
            {
                arguments
                    .AppendUnmaskedArgument(string.Format("/username{0}:{1}", suffix, databaseConnection.SQLServerCredential.UserName))
                    .AppendMaskedArgument(string.Format("/password{0}:{{0}}", suffix), databaseConnection.SQLServerCredential.Password.ConvertToString());
            }
            return arguments;
        }

        internal static GuardedStringBuilder AppendScriptsFolderArguments(this GuardedStringBuilder arguments, string scriptsFolderPath, ArgumentType order)
        {
            var suffix = GetSuffix(order);
            return arguments
                .AppendUnmaskedArgument(string.Format("/scripts{0}:{1}", suffix, scriptsFolderPath));
        }

        static string GetSuffix(this ArgumentType order)
        {
            switch (order)
            {
                case ArgumentType.Source:
                case ArgumentType.SingleSource:
                    return "1";
                case ArgumentType.Target:
                    return "2";
                case ArgumentType.None:
                    return "";
                default:
                    // Any ArgumentType value other than the four handled above is rejected here.
                    throw new ArgumentOutOfRangeException();
            }
        }

        internal static string GetCompareServerArgument(string connectionString)
        {
            var sqlConnectionString = new SqlConnectionStringBuilder(connectionString);
            // The data source starts the result; the keys removed below are either carried by
            // other arguments or have no place in the server value.
            var result = sqlConnectionString.DataSource;
            sqlConnectionString.Remove("Application Name");
            sqlConnectionString.Remove("Pooling");
            sqlConnectionString.Remove("Data Source");
            sqlConnectionString.Remove("Initial Catalog");
            sqlConnectionString.Remove("Integrated Security");
            sqlConnectionString.Remove("Password");
            sqlConnectionString.Remove("User ID");
            // Example: "Data Source=srv;Initial Catalog=db;Connect Timeout=30" leaves "Connect
            // Timeout=30", so the result is "srv;Connect Timeout=30 " with a trailing space; with
            // nothing left the result is just "srv".
            var sqlConnectionStringExtraArgs = sqlConnectionString.ToString();
            if (!string.IsNullOrEmpty(sqlConnectionStringExtraArgs))
            {
                result += ";" + sqlConnectionStringExtraArgs + " ";
            }

            return result;
        }
    }
}
