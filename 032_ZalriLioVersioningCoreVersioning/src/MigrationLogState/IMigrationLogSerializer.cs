/*
 * Contract for converting a list of migration log rows to text and back.
 */
using System.Collections.Generic;

namespace ZalriLio.Versioning.Core.VersioningProjectMigrations.MigrationLogState
{
    internal interface IMigrationLogSerializer
    {
        string Serialize(List<MigrationLog> migrationLogList);
        List<MigrationLog> Deserialize(string json);
    }
}
