using System;
using System.Data;
using System.Data.SqlClient;
using ZalriLio.DLMAutomation.Shared.Extensions;

namespace ZalriLio.DLMAutomation.Shared.OS
{
    /// <summary>
    /// Adds the connection's server and database to any error as local arguments, which the error
    /// record then shows. The exception itself goes on unchanged, so callers still catch
    /// SqlException. The password never goes into it.
    /// </summary>
    internal sealed class ErrorEnhancedDbConnectionFactory : IDbConnectionFactory
    {
        private readonly IDbConnectionFactory _proxy;

        public ErrorEnhancedDbConnectionFactory(IDbConnectionFactory proxy)
        {
            Guard.ArgumentNotNull(proxy, nameof(proxy));

            _proxy = proxy;
        }

        public IDbConnection OpenConnection(string connectionString, Action<string> onInfoMessageAction)
        {
            try
            {
                return _proxy.OpenConnection(connectionString, onInfoMessageAction);
            }
            catch (Exception e)
            {
                AttachConnectionArguments(e, connectionString);
                throw;
            }
        }

        public IDbConnection OpenConnection(string connectionString)
        {
            try
            {
                return _proxy.OpenConnection(connectionString);
            }
            catch (Exception e)
            {
                AttachConnectionArguments(e, connectionString);
                throw;
            }
        }

        private static void AttachConnectionArguments(Exception exception, string connectionString)
        {
            SqlConnectionStringBuilder builder;
            try
            {
                builder = new SqlConnectionStringBuilder(connectionString);
            }
            catch (ArgumentException)
            {
                // A string that can't be parsed may hold anything, so none of it is shown.
                return;
            }
            exception.AttachLocalArguments(new { server = builder.DataSource, database = builder.InitialCatalog });
        }
    }
}
