/*
 * Produces data pending changes for tables that also appear among the pending "Table" changes,
 * matched on the bracketed qualified name. One method handles tables whose data differs and lists
 * row counts by kind. The other handles tables with no differences in parallel and reports their
 * identical row count. Both look up table size only when a source connection string is given,
 * build the compared column list, and pass everything with the exclusion list from settings to
 * PendingDataChangeFactory.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

using ReadyRoll.Comparison;

using ZalriLio.Versioning.Engine.Api;
using ZalriLio.Versioning.Engine.Api.VersioningProject;

namespace ZalriLio.Versioning.Core.PendingChanges
{
    public static class PendingDataChangesGenerator
    {
        public static IReadOnlyList<IPendingChange> GeneratePendingDataList(
            IReadOnlyCollection<IPendingChange> pendingChanges, IDataComparison sourceVsShadow,
            DatabaseProjectSettings databaseProjectSettings,
            string sourceConnectionString = null)
        {
            var pendingDataChanges = new List<IPendingChange>();

            var excludedObjectList = GetExcludedObjectList(databaseProjectSettings);

            // Crosses every differing table with every pending "Table" change and keeps the pairs
            // whose names match ignoring case, so a table matching two changes yields two pairs.
            // The cast throws if a matched change is not a PendingSchemaChange.
            var differencesPendingPairs = sourceVsShadow.TableDifferences
                .Where(x => x.DifferencesSummary.DifferenceCount() != 0)
                .SelectMany(s => pendingChanges.Where(x => x.ObjectType == "Table"),
                    (s, p) => new { s, p })
                .Where(o => o.s.Name.Equals(o.p.SqlQualifiedObjectName, StringComparison.InvariantCultureIgnoreCase))
                .Select(o => new { PendingSourceVsShadow = o.s, PendingStructureChange = (PendingSchemaChange)o.p })
                .ToList();

            if (differencesPendingPairs.Count != 0)
            {
                foreach (var pair in differencesPendingPairs)
                {
                    var summary = pair.PendingSourceVsShadow.DifferencesSummary;
                    var numInserts = summary.DifferenceCount(DatabaseDataDifferenceType.Insertions);
                    var numDeletes = summary.DifferenceCount(DatabaseDataDifferenceType.Deletions);
                    var numUpdates = summary.DifferenceCount(DatabaseDataDifferenceType.Updates);
                    var numIdentical = summary.DifferenceCount(DatabaseDataDifferenceType.Identical);

                    var dataSummary = new StringBuilder();
                    // Only kinds with a non-zero count are listed: 3 inserts and 2 updates give
                    // two bullet lines, and Trim drops the final newline.
                    if (numInserts != 0)
                        dataSummary.AppendLine($"• Row(s) inserted: {numInserts}");
                    if (numDeletes != 0)
                        dataSummary.AppendLine($"• Row(s) deleted: {numDeletes}");
                    if (numUpdates != 0)
                        dataSummary.AppendLine($"• Row(s) updated: {numUpdates}");
                    if (numIdentical != 0)
                        dataSummary.AppendLine($"• Identical row(s): {numIdentical}");

                    // Without a connection string the size is 0 KB, which never counts as
                    // oversized.
                    var tableSize = sourceConnectionString != null ?
                        TableSizeProvider.GetTableSize(sourceConnectionString, pair.PendingStructureChange.ObjectOwner,
                            pair.PendingStructureChange.ObjectName) : 0;

                    var columnListForDiff = _getColumnsToIncludeInDiff(pair.PendingSourceVsShadow.TableMapping);

                    var pendingChange = PendingDataChangeFactory.CreatePendingDataChange(pair.PendingSourceVsShadow,
                        dataSummary.ToString().Trim(), excludedObjectList, columnListForDiff,
                        pair.PendingStructureChange,
                        tableSize);

                    pendingDataChanges.Add(pendingChange);
                }
            }

            return pendingDataChanges;
        }

        public static IReadOnlyList<IPendingChange> GeneratePendingDataListIdentical(
            IReadOnlyCollection<IPendingChange> pendingChanges,
            IDataComparison sourceVsShadow,
            DatabaseProjectSettings databaseProjectSettings,
            string sourceConnectionString = null)
        {
            var pendingDataChanges = new List<IPendingChange>();

            var excludedObjectList = GetExcludedObjectList(databaseProjectSettings);

            // These tables report zero differences, yet their Identical count still gives the row
            // count shown in the summary.
            var identicalTableDifferences = sourceVsShadow.TableDifferences.Where(x => x.DifferencesSummary.DifferenceCount() == 0);

            var tempCollection = new ConcurrentBag<IPendingChange>();
            var exceptions = new ConcurrentBag<Exception>();

            // Tables are processed concurrently, so results and failures go into concurrent bags,
            // and the output order need not follow the input order.
            Parallel.ForEach(identicalTableDifferences, comparedObject =>
           {
               try
               {
                   // Takes the first pending "Table" change whose name matches and skips tables
                   // with none. A failed cast is caught and collected with the other exceptions.
                   var pendingStructureChange = (PendingSchemaChange)pendingChanges.FirstOrDefault(p => p.ObjectType == "Table" && comparedObject.Name.Equals(p.SqlQualifiedObjectName, StringComparison.InvariantCultureIgnoreCase));

                   if (pendingStructureChange != null)
                   {
                       var numIdentical = comparedObject.DifferencesSummary.DifferenceCount(DatabaseDataDifferenceType.Identical); // always 0 diff in this list

                       var dataSummary = new StringBuilder();
                       dataSummary.AppendLine($"Row count: {numIdentical}");

                       var tableSize = sourceConnectionString != null ?
                           TableSizeProvider.GetTableSize(sourceConnectionString, pendingStructureChange.ObjectOwner,
                               pendingStructureChange.ObjectName) :
                           0;

                       var columnListForDiff = _getColumnsToIncludeInDiff(comparedObject.TableMapping);

                       // Because these tables report no differences, the factory gives each change
                       // action None and makes it unselectable, so it starts unselected.
                       var pendingChange = PendingDataChangeFactory.CreatePendingDataChange(comparedObject,
                           dataSummary.ToString().Trim(), excludedObjectList, columnListForDiff, pendingStructureChange,
                           tableSize);

                       tempCollection.Add(pendingChange);
                   }
               }
               catch (Exception ex)
               {
                   exceptions.Add(ex);
               }
           });

            // If any table failed, no results are returned, and all collected exceptions are
            // thrown together as one AggregateException.
            if (exceptions.Any())
                throw new AggregateException(exceptions);
            else
                foreach (var h in tempCollection)
                    pendingDataChanges.Add(h);

            return pendingDataChanges;
        }

        private static string _getColumnsToIncludeInDiff(ITableMapping mappedObject)
        {
            var dataComparisonColumnList = new StringBuilder();
            // Lists only included field mappings, by their first-side name and separated by
            // commas. For example, columns Id and Name give "[Id],[Name]", and no included column
            // gives an empty string.
            foreach (var mapping in mappedObject.FieldMappings.Where(x => x.Include))
            {
                if (dataComparisonColumnList.Length != 0)
                {
                    dataComparisonColumnList.Append(",");
                }

                dataComparisonColumnList.Append($"[{mapping.Object1.Name}]");
            }

            return dataComparisonColumnList.ToString();
        }

        private static List<DatabaseObjectRef> GetExcludedObjectList(DatabaseProjectSettings databaseProjectSettings)
        {
            // Each entry must be "type=name"; a malformed entry throws ArgumentException from
            // DatabaseObjectRef and stops generation, unlike the regex list, which skips bad
            // entries.
            return databaseProjectSettings.ExcludeObjectsFromSync.Select(x => new DatabaseObjectRef(x)).ToList();
        }
    }
}
