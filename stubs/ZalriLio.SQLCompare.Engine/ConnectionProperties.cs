// Stand-in for the comparison engine's ConnectionProperties (ZalriLio.SQLCompare.Engine): where a
// live database is, and how to log in to it.

using System.Data.SqlClient;

namespace ZalriLio.SQLCompare.Engine
{
    public class ConnectionProperties
    {
        public ConnectionProperties()
        {
        }

        public ConnectionProperties(string serverName, string databaseName)
        {
            ServerName = serverName;
            DatabaseName = databaseName;
            IntegratedSecurity = true;
        }

        public ConnectionProperties(string serverName, string databaseName, string userName, string password)
        {
            ServerName = serverName;
            DatabaseName = databaseName;
            UserName = userName;
            Password = password;
        }

        public string ServerName { get; set; }
        public string DatabaseName { get; set; }
        public bool IntegratedSecurity { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }

        public string ConnectionString
        {
            get
            {
                SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
                builder.DataSource = ServerName;
                builder.InitialCatalog = DatabaseName ?? "";
                builder.IntegratedSecurity = IntegratedSecurity;
                if (!IntegratedSecurity)
                {
                    builder.UserID = UserName ?? "";
                    builder.Password = Password ?? "";
                }
                return builder.ConnectionString;
            }
        }
    }
}
