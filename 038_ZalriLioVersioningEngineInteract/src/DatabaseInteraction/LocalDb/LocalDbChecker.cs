using System;

namespace ZalriLio.Versioning.Engine.Core.DatabaseInteraction.LocalDb
{
    internal sealed class LocalDbChecker : ILocalDbChecker
    {
        public bool IsLocalInstance(string databaseServer)
        {
            if (IsSqlLocalDb(databaseServer))
                return true;
            // The host comes before an instance name ("host\instance") or a port ("host,1433").
            var host = WithoutProtocol(databaseServer).Split('\\', ',')[0].Trim();
            return host == "."
                || host.Equals("(local)", StringComparison.OrdinalIgnoreCase)
                || host.Equals("localhost", StringComparison.OrdinalIgnoreCase)
                || host.Equals(Environment.MachineName, StringComparison.OrdinalIgnoreCase);
        }

        public bool IsSqlLocalDb(string databaseServer)
        {
            return WithoutProtocol(databaseServer).StartsWith(@"(localdb)\", StringComparison.OrdinalIgnoreCase);
        }

        private static string WithoutProtocol(string databaseServer)
        {
            var server = (databaseServer ?? string.Empty).Trim();
            // A protocol prefix such as "np:" or "tcp:" may come before the server name.
            var colon = server.IndexOf(':');
            return colon >= 0 ? server.Substring(colon + 1) : server;
        }
    }
}
