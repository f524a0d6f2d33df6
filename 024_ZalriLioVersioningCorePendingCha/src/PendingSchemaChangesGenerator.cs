using System.Collections.Generic;
using System.Linq;
using ReadyRoll.Comparison;
using ReadyRoll.Comparison.Facade;
using ZalriLio.Versioning.Engine.Api.VersioningProject;

namespace ZalriLio.Versioning.Core.PendingChanges
{
    /// <summary>
    /// Generates pending changes from schema differences.
    /// </summary>
    public static class PendingSchemaChangesGenerator
    {
        
        /// <summary>
        /// Generates pending changes with selection based on schema differences.
        /// </summary>
        /// <param name="differences">Schema differences.</param>
        /// <param name="options">Comparison options.</param>
        /// <param name="comparison">Comparison.</param>
        /// <param name="databaseProjectSettings">Database project settings.</param>
        /// <param name="excludedRegexes">Patterns of excluded objects.</param>
        /// <returns>Pending changes with inital selection based on project settings.</returns>
        public static IReadOnlyList<IPendingChange> PopulatePendingChangesWithNonEqualDifferences(IDatabaseDifferences differences, IComparisonOptions options, IComparison comparison, DatabaseProjectSettings databaseProjectSettings, IReadOnlyCollection<DatabaseObjectRegexItem> excludedRegexes)
        {
            var pendingChanges = new List<IPendingChange>();
            // Filter out only relevant differences: those that are found by the comparison process to be different
            var nonEqualDifferences = differences.Where(o => o.Type != DatabaseDifferenceType.Identical);

            // If there are no differences return an empty list
            if (!nonEqualDifferences.Any())
                return pendingChanges;

            var summaryBuilder = new PendingChangesSummaryBuilder(comparison);
            // Built once per call and shared by every change created below.
            var excludedObjectList = GetExcludedObjectList(databaseProjectSettings);

            //Create IPendingChange instances
            foreach (var o in nonEqualDifferences)
            {
                var messagesText = summaryBuilder.BuildMessagesFor(o);
                var warningText = summaryBuilder.BuildWarningsFor(o);
                // The summary builder produces the messages and warnings; a non-empty warning on a
                // table marks the change as possible data loss.
                var pendingChange = CreatePendingChange(options, databaseProjectSettings, excludedRegexes, o, messagesText, warningText, excludedObjectList);

                pendingChanges.Add(pendingChange);
            }

            //Unmark all differences that are marked selected
            foreach (var o in nonEqualDifferences)
            {
                o.Selected = false;
            }

            return pendingChanges;
        }

        /// <summary>
        /// Generates pending changes for identical objects.
        /// </summary>
        /// <param name="differences">Schema differences.</param>
        /// <param name="options">Comparison options.</param>
        /// <param name="databaseProjectSettings">Database project settings.</param>
        /// <param name="excludedRegexes">Patterns of excluded objects.</param>
        /// <returns>Pending changes with inital selection based on project settings.</returns>
        public static IReadOnlyList<IPendingChange> PopulatePendingChangesWithEqualDifferences(IDatabaseDifferences differences, IComparisonOptions options, DatabaseProjectSettings databaseProjectSettings, IReadOnlyCollection<DatabaseObjectRegexItem> excludedRegexes)
        {
            var pendingChanges = new List<IPendingChange>();
            var excludedObjectList = GetExcludedObjectList(databaseProjectSettings);
            var equalDifferences =
                differences.Where(diff => diff.Type == DatabaseDifferenceType.Identical);

            //Create IPendingChange instances
            foreach (var o in equalDifferences)
            {
                // Identical objects carry no messages or warnings, so they never get the data-loss
                // flag, and the factory makes them unselectable.
                var pendingChange = CreatePendingChange(options, databaseProjectSettings, excludedRegexes, o, "", "", excludedObjectList);
                pendingChanges.Add(pendingChange);
            }

            return pendingChanges;
        }

        private static PendingSchemaChange CreatePendingChange(IComparisonOptions options, DatabaseProjectSettings databaseProjectSettings, IReadOnlyCollection<DatabaseObjectRegexItem> excludedRegexes, IDatabaseDifference difference,
                                                               string messagesText, string warningText, List<DatabaseObjectRef> excludedObjectList)
        {
            // A null DeployChangesForProgrammableObjects counts as false; the object type must
            // also be in the import types list.
            bool usingDeployChanges = databaseProjectSettings.DeployChangesForProgrammableObjects.GetValueOrDefault() && databaseProjectSettings.DeployChangesImportObjectTypes.Contains(difference.ObjectType);
            return
                PendingSchemaChangeFactory.CreatePendingChange(options, difference, messagesText, warningText, excludedObjectList, excludedRegexes, usingDeployChanges);
        }

        private static List<DatabaseObjectRef> GetExcludedObjectList(DatabaseProjectSettings databaseProjectSettings)
        {
            // Each exclusion entry from the settings becomes an object reference; an empty setting
            // yields an empty list.
            return databaseProjectSettings.ExcludeObjectsFromSync.Select(x => new DatabaseObjectRef(x)).ToList();
        }

    }
}
