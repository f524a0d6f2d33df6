/*
 * Reads snapshot package bytes either from the first row of the __SchemaSnapshot table in the
 * migration log schema or from a file on disk. Both methods report success only through the
 * boolean, so callers check it rather than catching exceptions, and a null result always pairs
 * with false.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using ZalriLio.Versioning.Core.Connections;
using ZalriLio.Versioning.Engine.Api.VersioningProject;

namespace ZalriLio.Versioning.Core.SnapshotPackaging
{
    class PackageStreamReader : IPackageStreamReader
    {
        public bool TryRetrieveStoredSnapshotPackage(DatabaseConnectionInfo connProperties, DatabaseProjectSettings settings, out byte[] result)
        {
            // Closing brackets in the schema name are doubled so the name stays inside its
            // bracketed identifier, and a null schema name becomes an empty one.
            using (var conn = new SqlConnection(connProperties.ConnectionString))
            using (var cmd = new SqlCommand
            {
                Connection = conn,
                CommandText = string.Format("SELECT TOP(1) * FROM [{0}].[{1}]", (settings.MigrationLogSchemaName ?? string.Empty).Replace("]", "]]"), "__SchemaSnapshot")
            })
            {
                // Any failure, including a refused connection or an empty table where GetValue
                // throws after Read returns false, is reported as false with a null result.
                try
                {
                    cmd.Connection.Open();
                    using (var reader = cmd.ExecuteReader())
                    {
                        // The return value of Read is not checked.
                        reader.Read();
                        // Only the first column of the first row is used, and the cast to byte[]
                        // throws for a non-binary value, which the catch turns into false.
                        result = (byte[])reader.GetValue(0);
                    }
                }
                catch (Exception)
                {
                    result = null;
                    return false;
                }
            }

            return true;
        }
        public bool TryReadSnapshotFile(string path, out byte[] result)
        {
            try
            {
                result = File.ReadAllBytes(path);
                return true;
            }
            catch (Exception)
            {
                result = null;
                return false;
            }
        }
    }
}
