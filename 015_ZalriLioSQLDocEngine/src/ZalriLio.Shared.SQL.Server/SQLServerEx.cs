namespace ZalriLio.Shared.SQL.Server
{
    /// <summary>
    /// A server login that also remembers whether its password is to be saved with a project.
    /// </summary>
    public class SQLServerEx : SQLServer
    {
        public SQLServerEx(bool integratedSecurity, string serverName, string userName, string password, bool savePassword)
            : base(integratedSecurity, serverName, userName, password)
        {
            SavePassword = savePassword;
        }

        public bool SavePassword { get; private set; }
    }
}
