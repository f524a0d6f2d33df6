// Stand-in for the comparison engine's data comparison (SQL Data Compare's engine): a live
// database as a data source, read and synchronized through SqlClient.
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

namespace ZalriLio.SQLCompare.Engine.DataCompare
{
    public class LiveDatabase : DataSource
    {
        private const string TablesQuery =
            @"SELECT s.name, t.name, c.name, c.is_identity, ic.key_ordinal
FROM sys.tables t
JOIN sys.schemas s ON s.schema_id = t.schema_id
JOIN sys.columns c ON c.object_id = t.object_id
LEFT JOIN sys.indexes i ON i.object_id = t.object_id AND i.is_primary_key = 1
LEFT JOIN sys.index_columns ic ON ic.object_id = i.object_id AND ic.index_id = i.index_id AND ic.column_id = c.column_id
WHERE t.is_ms_shipped = 0 AND c.is_computed = 0 AND TYPE_NAME(c.system_type_id) <> 'timestamp'
ORDER BY s.name, t.name, c.column_id";

        private readonly string m_ConnectionString;
        private readonly string m_Server;
        private readonly string m_Database;

        /// <param name="server">The server, with any further connection settings after a ';'.</param>
        /// <param name="userName">The SQL Server login, or null for Windows authentication.</param>
        public LiveDatabase(string server, string database, string userName, string password)
        {
            int separator = server.IndexOf(';');
            var builder = new SqlConnectionStringBuilder(separator < 0 ? "" : server.Substring(separator + 1).Trim());
            m_Server = separator < 0 ? server : server.Substring(0, separator);
            m_Database = database;
            builder.DataSource = m_Server;
            builder.InitialCatalog = database;
            builder.IntegratedSecurity = userName == null;
            if (userName != null)
            {
                builder.UserID = userName;
                builder.Password = password ?? "";
            }
            m_ConnectionString = builder.ConnectionString;
        }

        public override string ToString()
        {
            return m_Server + "." + m_Database;
        }

        public override IList<TableData> GetTables()
        {
            var tables = new List<TableData>();
            var keys = new List<KeyValuePair<int, string>>();
            using (SqlConnection connection = Open())
            using (var command = new SqlCommand(TablesQuery, connection))
            using (SqlDataReader reader = command.ExecuteReader())
            {
                TableData table = null;
                while (reader.Read())
                {
                    if (table == null || table.Schema != reader.GetString(0) || table.Name != reader.GetString(1))
                    {
                        AddKeys(table, keys);
                        table = new TableData(reader.GetString(0), reader.GetString(1));
                        tables.Add(table);
                    }
                    table.Columns.Add(reader.GetString(2));
                    table.HasIdentity |= reader.GetBoolean(3);
                    if (!reader.IsDBNull(4))
                    {
                        keys.Add(new KeyValuePair<int, string>(reader.GetByte(4), reader.GetString(2)));
                    }
                }
                AddKeys(table, keys);
            }
            return tables;
        }

        public override void LoadRows(TableData table)
        {
            string select = "SELECT " + string.Join(", ", table.Columns.Select(SqlValue.QuoteName)) + " FROM " + table.QuotedName;
            using (SqlConnection connection = Open())
            using (var command = new SqlCommand(select, connection))
            using (SqlDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    var row = new object[table.Columns.Count];
                    for (int i = 0; i < row.Length; i++)
                    {
                        row[i] = SqlValue.FromDatabase(reader.GetValue(i));
                    }
                    table.Rows.Add(row);
                }
            }
        }

        /// <summary>Runs the synchronization statements, with their values as parameters, in one transaction.</summary>
        public override void Synchronize(IList<TableDifference> differences)
        {
            using (SqlConnection connection = Open())
            using (SqlTransaction transaction = connection.BeginTransaction())
            {
                foreach (SyncStatement statement in differences.SelectMany(SyncStatement.For))
                {
                    using (var command = new SqlCommand(statement.CommandText, connection, transaction))
                    {
                        for (int i = 0; i < statement.Values.Length; i++)
                        {
                            command.Parameters.AddWithValue("@p" + i, statement.Values[i] ?? System.DBNull.Value);
                        }
                        command.ExecuteNonQuery();
                    }
                }
                transaction.Commit();
            }
        }

        private SqlConnection Open()
        {
            var connection = new SqlConnection(m_ConnectionString);
            try
            {
                connection.Open();
                return connection;
            }
            catch (SqlException e)
            {
                connection.Dispose();
                throw new CannotConnectException(string.Format("Cannot connect to database '{0}' on server '{1}': {2}", m_Database, m_Server, e.Message), e);
            }
        }

        private static void AddKeys(TableData table, List<KeyValuePair<int, string>> keys)
        {
            if (table != null)
            {
                table.KeyColumns.AddRange(keys.OrderBy(k => k.Key).Select(k => k.Value));
            }
            keys.Clear();
        }
    }
}
