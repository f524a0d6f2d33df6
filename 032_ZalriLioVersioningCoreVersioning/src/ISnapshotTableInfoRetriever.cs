/*
 * Contract for checking whether the snapshot table exists in a given schema.
 */
using System.Data.SqlClient;
using ZalriLio.Versioning.Core.Connections;

namespace ZalriLio.Versioning.Core.VersioningProjectMigrations
{
    public interface ISnapshotTableInfoRetriever
    {
        bool DoesSnapshotTableExist( DatabaseConnectionInfo connProperties, string schemaName );
    }
}
