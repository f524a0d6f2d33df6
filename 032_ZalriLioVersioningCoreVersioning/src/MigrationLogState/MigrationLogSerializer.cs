/*
 * Converts migration log lists to and from JSON using Json.NET with its default settings. The
 * output therefore holds whatever MigrationLog exposes to the default contract.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZalriLio.Versioning.Core.VersioningProjectMigrations.MigrationLogState
{
    internal class MigrationLogSerializer : IMigrationLogSerializer
    {
        public string Serialize(List<MigrationLog> migrationLogList)
        {
            return JsonConvert.SerializeObject(migrationLogList);
        }

        public List<MigrationLog> Deserialize(string json)
        {
            return JsonConvert.DeserializeObject<List<MigrationLog>> (json);
        }
    }
}
