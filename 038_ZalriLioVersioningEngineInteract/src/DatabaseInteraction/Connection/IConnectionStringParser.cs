namespace ZalriLio.Versioning.Engine.Core.DatabaseInteraction.Connection
{
    public interface IConnectionStringParser
    {
        /// <summary>
        /// Throws ArgumentException for text that is not a connection string.
        /// </summary>
        ConnectionStringProperties ParseConnectionString(string connectionString);
    }
}
