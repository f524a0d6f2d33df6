// Stands in for the SQL Data Generator command-line tool (an outside program). It connects to
// the database through SqlClient and adds rows of default values to each user table. Exit codes:
// 0 done, 64 bad command line, 69 cannot connect, 101 project file missing, 102 a table could not
// be filled.
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;

namespace SQLDataGenerator
{
    internal static class Program
    {
        private const int RowsPerTable = 10;

        private static int Main(string[] args)
        {
            var switches = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var arg in args)
            {
                var colon = arg.IndexOf(':');
                if (!arg.StartsWith("/") || colon < 0)
                    return Fail(64, $"Unexpected argument '{arg}'.");
                switches[arg.Substring(1, colon - 1)] = arg.Substring(colon + 1);
            }
            if (!switches.TryGetValue("server", out var server) || !switches.TryGetValue("database", out var database))
                return Fail(64, "Give /server and /database.");
            // The project file is only checked for existence and none of its settings are read,
            // whereas the real tool takes its tables, row counts and data generators from the
            // project; here every user table gets RowsPerTable rows of column defaults instead.
            if (switches.TryGetValue("project", out var project) && !File.Exists(project))
                return Fail(101, $"The project file '{project}' does not exist.");

            var parts = server.Split(new[] { ';' }, 2);
            var builder = new SqlConnectionStringBuilder(parts.Length > 1 ? parts[1].Trim() : string.Empty)
            {
                DataSource = parts[0], InitialCatalog = database, ConnectTimeout = 5
            };
            if (switches.TryGetValue("username", out var userName))
            {
                builder.UserID = userName;
                builder.Password = switches.TryGetValue("password", out var password) ? password : string.Empty;
            }
            else
            {
                builder.IntegratedSecurity = true;
            }

            using (var connection = new SqlConnection(builder.ConnectionString))
            {
                try
                {
                    connection.Open();
                }
                catch (Exception exception) when (exception is SqlException || exception is InvalidOperationException || exception is PlatformNotSupportedException)
                {
                    return Fail(69, $"Cannot connect to database '{database}' on server '{parts[0]}': {exception.Message}");
                }

                var tables = new List<string>();
                using (var command = new SqlCommand("SELECT QUOTENAME(s.name) + '.' + QUOTENAME(t.name) FROM sys.tables t JOIN sys.schemas s ON s.schema_id = t.schema_id WHERE t.is_ms_shipped = 0", connection))
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                        tables.Add(reader.GetString(0));
                }
                foreach (var table in tables)
                {
                    try
                    {
                        for (var row = 0; row < RowsPerTable; row++)
                        {
                            using (var insert = new SqlCommand($"INSERT INTO {table} DEFAULT VALUES", connection))
                                insert.ExecuteNonQuery();
                        }
                        Console.WriteLine($"Filled {table} with {RowsPerTable} rows.");
                    }
                    catch (SqlException exception)
                    {
                        return Fail(102, $"Could not fill {table}: {exception.Message}");
                    }
                }
            }
            return 0;
        }

        private static int Fail(int exitCode, string message)
        {
            Console.Error.WriteLine(message);
            return exitCode;
        }
    }
}
