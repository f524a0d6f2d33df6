using System.Data.SqlClient;
using ZalriLio.Versioning.Core.ShadowDeployment;
using ZalriLio.Versioning.Core.Connections;
using ZalriLio.Versioning.Core.Extensions;
using ZalriLio.Versioning.Core.Snapshot;
using ZalriLio.Versioning.Engine.Core.DataTypes;

namespace ZalriLio.Versioning.Core.VersioningProjectMigrations
{
    /// <summary>
    /// Checks whether the snapshot table exists in a given schema.
    /// </summary>
    public interface ISnapshotTableInfoRetriever
    {
        bool DoesSnapshotTableExist( DatabaseConnectionInfo connProperties, string schemaName );
    }
}
