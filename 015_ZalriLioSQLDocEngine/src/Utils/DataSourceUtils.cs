using ZalriLio.Shared.SQL.Server;
using ZalriLio.SQLCompare.Engine;
using ZalriLio.SQLDoc.Engine.Project;

namespace ZalriLio.SQLDoc.Engine.Utils
{
    /// <summary>
    /// Converts between a project's live data source and the server login it holds.
    /// </summary>
    public static class DataSourceUtils
    {
        /// <summary>
        /// The server and login of the project's default data source; null when it is not a live
        /// database.
        /// </summary>
        public static SQLServerEx GetSQLServer(IProject project)
        {
            var dataSource = project.DefaultDataSource as LiveDatabaseSource;
            if (dataSource == null)
            {
                return null;
            }
            return new SQLServerEx(dataSource.IntegratedSecurity, dataSource.ServerName, dataSource.UserName, dataSource.Password, dataSource.SavePassword);
        }

        /// <summary>
        /// The data source for one database of the server, with the server's login.
        /// </summary>
        public static IDataSource GetDataSource(SQLServerEx server, SQLDatabase database)
        {
            return GetDataSource(server, database.DatabaseName, server.SavePassword);
        }

        public static IDataSource GetDataSource(SQLServer server, string databaseName, bool savePassword)
        {
            return new LiveDatabaseSource
            {
                ServerName = server.ServerName,
                DatabaseName = databaseName,
                IntegratedSecurity = server.IntegratedSecurity,
                UserName = server.IntegratedSecurity ? null : server.UserName,
                Password = server.IntegratedSecurity ? null : server.Password,
                SavePassword = savePassword
            };
        }
    }
}
