// Stand-in for the comparison engine's LiveDatabaseSource (ZalriLio.SQLCompare.Engine): a database
// on a live server, and the login to reach it.

using System.Data.SqlClient;

namespace ZalriLio.SQLCompare.Engine
{
    public class LiveDatabaseSource : IDataSource
    {
        public string ServerName { get; set; }
        public string DatabaseName { get; set; }
        public bool IntegratedSecurity { get; set; } = true;
        public string UserName { get; set; }
        public string Password { get; set; }
        public bool SavePassword { get; set; }

        public AuthenticationType AuthenticationType
        {
            get { return IntegratedSecurity ? AuthenticationType.WindowsIntegrated : AuthenticationType.SqlPassword; }
            set { IntegratedSecurity = value == AuthenticationType.WindowsIntegrated || value == AuthenticationType.AzureActiveDirectoryIntegrated; }
        }

        public bool IsValid { get { return !string.IsNullOrEmpty(ServerName); } }
        public bool IsWriteable { get { return true; } }

        public IDataSource Clone()
        {
            return (IDataSource)MemberwiseClone();
        }

        public bool IsDifferentSource(IDataSource newDataSource)
        {
            LiveDatabaseSource other = newDataSource as LiveDatabaseSource;
            return other == null || other.ToConnectionString() != ToConnectionString();
        }

        public ConnectionProperties ToConnectionProperties()
        {
            return new ConnectionProperties { ServerName = ServerName, DatabaseName = DatabaseName, IntegratedSecurity = IntegratedSecurity, UserName = UserName, Password = Password };
        }

        public string ToConnectionString()
        {
            return ToConnectionProperties().ConnectionString;
        }
    }
}
