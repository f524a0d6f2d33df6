/*
 * Looks up a database's file paths from a connection string.
 */
using ZalriLio.Versioning.Engine.Api.DatabaseInteraction;

namespace ZalriLio.Versioning.Core.Connections
{
    internal interface IDatabaseFileInfoRetriever
    {
        DatabasePaths GetDatabasePaths(string connectionString);
    }
}
