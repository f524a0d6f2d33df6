/*
 * Classifies the temporary server a cmdlet uses as LocalDB or full SQL Server from its instance
 * name; when neither a server nor a database is given, LocalDB is assumed.
 */
using System;
using ZalriLio.DLMAutomation.Compare.SchemaSources;

namespace ZalriLio.DLMAutomation.PowerShell
{
    public static class ServerTypeIdentifier
    {
        public const string LocalDb = "LocalDB";
        public const string SqlServer = "SQL Server";

        public static string GetServerType(DatabaseServerConnection temporaryDatabaseServer, DatabaseConnection temporaryDatabase)
        {
            if (temporaryDatabaseServer == null && temporaryDatabase == null)
                return LocalDb;

            // When both are given, the server connection's instance takes precedence.
            var serverInstance = temporaryDatabaseServer?.ServerInstance ?? temporaryDatabase.ServerInstance;

            // Matched case-insensitively: "(localdb)\instance" or a LocalDB named-pipe address
            // gives LocalDb, while "myserver\sql" gives SqlServer.
            if (serverInstance.StartsWith("(LocalDB)", StringComparison.InvariantCultureIgnoreCase) ||
                serverInstance.StartsWith("np:\\\\.\\pipe\\LocalDB", StringComparison.InvariantCultureIgnoreCase))
            {
                return LocalDb;
            }

            return SqlServer;
        }
    }
}
