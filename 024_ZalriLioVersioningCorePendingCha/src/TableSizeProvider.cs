/*
 * Opens a new connection for each call and runs a query kept in resources, with the schema and
 * table name as parameters. It returns the query's single scalar result as the table's size.
 */
using System.Data;
using System.Data.SqlClient;
using ZalriLio.Versioning.Core.PendingChanges.Properties;

namespace ZalriLio.Versioning.Core.PendingChanges
{
    public static class TableSizeProvider
    {
        public static long GetTableSize(string connectionString, string ownerName, string tableName)
        {
            using (var sqlConnection = new SqlConnection(connectionString))
            {
                sqlConnection.Open();
                using (var cmd = new SqlCommand(Resources.SqlGetTableSize, sqlConnection))
                {
                    // The query gets ten seconds, and if it runs longer ExecuteScalar throws
                    // instead of returning a size.
                    cmd.CommandTimeout = 10;
                    cmd.CommandType = CommandType.Text;
                    cmd.Parameters.Add("@schemaName", SqlDbType.VarChar).Value = ownerName;
                    cmd.Parameters.Add("@tableName", SqlDbType.VarChar).Value = tableName;
                    // The query's only column is the used size in KB, as a bigint.
                    return (long)cmd.ExecuteScalar();
                }
            }
        }
    }
}
