using System.Security;

namespace ZalriLio.DLMAutomation.Shared.Security
{
    /// <summary>
    /// A SQL Server login, with the password kept in a SecureString.
    /// </summary>
    public sealed class SQLCredential
    {
        public SQLCredential(string userName, SecureString password)
        {
            Guard.ArgumentNotNull(userName, nameof(userName));
            Guard.ArgumentNotNull(password, nameof(password));

            UserName = userName;
            Password = password;
        }

        public string UserName { get; }

        public SecureString Password { get; }
    }
}
