/*
 * Contract for loading snapshot package bytes, either through a database connection or from a file
 * path, with success returned as a boolean.
 */
using ZalriLio.Versioning.Core.Connections;
using ZalriLio.Versioning.Engine.Api.VersioningProject;

namespace ZalriLio.Versioning.Core.SnapshotPackaging
{
    public interface IPackageStreamReader
    {
        bool TryRetrieveStoredSnapshotPackage(DatabaseConnectionInfo connProperties, DatabaseProjectSettings settings, out byte[] result);
        bool TryReadSnapshotFile(string path, out byte[] result);
    }
}
