namespace ZalriLio.Versioning.Engine.Core.DatabaseInteraction.Connection
{
    /// <summary>
    /// The server and database a connection string names.
    /// </summary>
    public sealed class ConnectionStringProperties
    {
        public ConnectionStringProperties(string databaseServer, string databaseName)
        {
            DatabaseServer = databaseServer;
            DatabaseName = databaseName;
        }

        public string DatabaseServer { get; }

        public string DatabaseName { get; }
    }
}
