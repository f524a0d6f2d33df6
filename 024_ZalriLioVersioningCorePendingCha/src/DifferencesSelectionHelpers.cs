/*
 * Sets the Selected flag on comparison differences in three ways: by supported object type with
 * regex exclusions applied afterwards, by keys matching pending changes, or by clearing every
 * flag.
 */
using System.Collections.Generic;
using System.Linq;

using ReadyRoll.Comparison;

using ZalriLio.Versioning.Engine.Api;
using ZalriLio.Versioning.Engine.Api.VersioningProject;

namespace ZalriLio.Versioning.Core.PendingChanges
{
    public static class DifferencesSelectionHelpers
    {
        public static void SelectDifferencesFromObjectTypes(IEnumerable<DatabaseObjectType> supportedObjectTypes,
            DatabaseProjectSettings settings, IDatabaseDifferences differences)
        {
            // Selects each difference whose type is in supportedObjectTypes; differences of other
            // types keep whatever Selected value they already had.
            foreach (var difference in differences
                .Where(o => supportedObjectTypes.Contains(o.ObjectType)).ToList())
            {
                difference.Selected = true;
            }

            // Runs after the type selection so that exclusions win: a supported object that
            // matches an exclusion pattern ends up unselected.
            ExcludeObjectsFromComparisonByRegex(differences, settings);
        }
        /// <summary>
        /// Select differences in comparison that have been selected for import
        /// </summary>
        public static void SelectDifferencesFromPendingChanges(
            IEnumerable<IPendingChange> pendingChanges, IDatabaseDifferences differences)
        {
            // Indexes each difference under a key for each side that exists, so a pending change
            // finds it whether the object is on one side or both. A later difference with an equal
            // key replaces an earlier one.
            var objectMap = new Dictionary<DifferenceSummary, IDatabaseDifference>();
            foreach (var difference in differences)
            {
                if (difference.ObjectIn1 != null)
                {
                    var key = DifferenceSummary.FromDifference(difference.ObjectType, difference.ObjectIn1);
                    objectMap[key] = difference;
                }

                if (difference.ObjectIn2 != null)
                {
                    var key = DifferenceSummary.FromDifference(difference.ObjectType, difference.ObjectIn2);
                    objectMap[key] = difference;
                }
            }

            foreach (var pendingChange in pendingChanges)
            {
                var key = DifferenceSummary.FromPendingChange(pendingChange);

                IDatabaseDifference difference;
                // Pending changes with no matching key are skipped, and this method only sets
                // flags to true, never clearing any.
                if (objectMap.TryGetValue(key, out difference))
                {
                    difference.Selected = true;
                }
            }
        }


        public static void UnselectAllDifferences(IDatabaseDifferences differences)
        {
            foreach (var difference in differences)
            {
                difference.Selected = false;
            }
        }

        public static void ExcludeObjectsFromComparisonByRegex(IDatabaseDifferences dbObjects,
            DatabaseProjectSettings settings)
        {
            // Malformed entries and patterns that fail to compile are left out by the provider, so
            // they exclude nothing here.
            var objectRegexList =
                ExcludedDatabaseObjectRegexProvider.GetRegexObjectListFromStringList(
                    settings.ExcludeObjectsFromImport);

            foreach (var mappedObject in dbObjects
                .Where(mappedObject => ExcludedDatabaseObjectRegexEvaluator.DoesObjectMatchAnyInRegex(objectRegexList,
                    mappedObject.ObjectType.ToString(), mappedObject.Name)).ToList())
            {
                mappedObject.Selected = false;
            }
        }
    }
}
