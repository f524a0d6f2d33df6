using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using ZalriLio.Shared.SQL.Server;
using ZalriLio.SQLCompare.Engine;
using ZalriLio.SQLDoc.Engine.Project;

namespace ZalriLio.SQLDoc.Engine
{
    /// <summary>
    /// Runs a statement against one database of the project's server.
    /// </summary>
    internal static class SQLQuery
    {
        /// <summary>
        /// Each entry of parameters is passed as a named parameter (a null value as NULL), so no
        /// value is ever part of the SQL text.
        /// </summary>
        public static int ExecuteSql(IProject project, string databaseName, string sql, IDictionary<string, string> parameters)
        {
            var dataSource = (LiveDatabaseSource)project.DefaultDataSource;
            string connectionString = SQLServer.GetConnectionString(dataSource.ServerName, databaseName,
                dataSource.IntegratedSecurity ? null : dataSource.UserName, dataSource.Password, " - SQL DOC", -1);

            using (var connection = new SqlConnection(connectionString))
            using (var command = new SqlCommand(sql, connection))
            {
                if (parameters != null)
                {
                    foreach (KeyValuePair<string, string> parameter in parameters)
                    {
                        command.Parameters.AddWithValue(parameter.Key, (object)parameter.Value ?? DBNull.Value);
                    }
                }
                connection.Open();
                return command.ExecuteNonQuery();
            }
        }
    }
}
