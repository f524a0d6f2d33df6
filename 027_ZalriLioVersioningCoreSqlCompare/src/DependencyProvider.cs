/*
 * Turns the database's depends-on id pairs into a lookup from each dependent object to the objects
 * it depends on. Ids resolve through the caller's top-level map plus a map from each field's
 * DriDefaultId to that field's table. A pair is dropped if either of its ids resolves in neither
 * map.
 */
using ReadyRoll.Comparison;
using System.Collections.Generic;
using System.Linq;

namespace ZalriLio.Versioning.Core.SqlCompare
{
    public static class DependencyProvider
    {
        public static ILookup<IDatabaseObject, IDatabaseObject> GetDependsOnRelationships(IDatabase database,
            IEnumerable<KeyValuePair<int, IDatabaseObject>> topLevelObjectMap)
        {
            var lowerLevelObjectMap = _getLowerLevelObjectMap(database);

            // ToDictionary throws if an id appears in both maps, or appears twice in the top-level
            // map.
            var completeMap = topLevelObjectMap.Concat(lowerLevelObjectMap).ToDictionary(o => o.Key, o => o.Value);

            return database.GetDependsOnRelationships()
                .Where(pair => completeMap.ContainsKey(pair.Key))
                .Where(pair => completeMap.ContainsKey(pair.Value))
                .ToLookup(pair => completeMap[pair.Key], pair => completeMap[pair.Value]);
        }

        private static IDictionary<int, IDatabaseObject> _getLowerLevelObjectMap(IDatabase database)
        {
            var result = new Dictionary<int, IDatabaseObject>();

            foreach (var table in database.Tables)
            {
                foreach (var field in table.Fields)
                {
                    // Zero ids are skipped. The ContainsKey check keeps the first table for a
                    // repeated id, so Add never throws.
                    if (field.DriDefaultId != 0 && !result.ContainsKey(field.DriDefaultId))
                    {
                        result.Add(field.DriDefaultId, table);
                    }
                }
            }

            return result;
        }
    }
}
