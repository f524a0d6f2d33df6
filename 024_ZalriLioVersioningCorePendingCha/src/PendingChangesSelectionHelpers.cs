/*
 * Applies initial selection to pending changes and sorts them by type. SetInitialSelection
 * computes InitiallySelected and pushes it into the change's own Select. AutoSelectPendingChanges
 * later reapplies that stored value to each change whose action is not None.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ZalriLio.Versioning.Engine.Api;

namespace ZalriLio.Versioning.Core.PendingChanges
{
    public static class PendingChangesSelectionHelpers
    {
        public static void AutoSelectPendingChanges(IEnumerable<IPendingChange> pendingChanges)
        {
            // Changes whose action is None are left untouched rather than reset.
            foreach (var pendingChange in pendingChanges.Where(x => x.Action != ChangeAction.None))
            {
                pendingChange.Select(pendingChange.InitiallySelected);
            }
        }

        public static void SortPendingChanges(List<IPendingChange> pendingChanges)
        {
            var stringComparer = StringComparer.Create(System.Globalization.CultureInfo.InvariantCulture,
                ignoreCase: true);
            // List.Sort is not stable, so changes of the same type may come out in any relative
            // order.
            pendingChanges.Sort((change1, change2) => stringComparer.Compare(change1.ObjectType, change2.ObjectType));
        }

        public static void SetInitialSelection(PendingChange pendingChange,
            IEnumerable<DatabaseObjectRef> excludedObjectList)
        {
            // A change starts selected only if it is selectable, not excluded by regex, and absent
            // from the list. For example, a selectable "Table" [dbo].[T1] starts unselected when
            // the list holds "Table=[dbo].[T1]".
            pendingChange.InitiallySelected = pendingChange.IsSelectable
                                              && !pendingChange.IsExcludedByRegex
                                              && !DoesObjectMatchAnyInList(excludedObjectList,
                                                  pendingChange.ObjectType, pendingChange.SqlQualifiedObjectName);

            pendingChange.Select(pendingChange.InitiallySelected);
        }

        private static bool DoesObjectMatchAnyInList(IEnumerable<DatabaseObjectRef> objectList, string objectType,
            string sqlQualifiedObjectName)
        {
            foreach (var obj in objectList)
            {
                // Type and name both compare ordinally ignoring case, so "[DBO].[t1]" matches
                // "[dbo].[T1]".
                var objectTypeMatches = objectType.Equals(obj.SqlObjectType,
                    StringComparison.OrdinalIgnoreCase);
                var objectNameMatches = sqlQualifiedObjectName.Equals(obj.SqlObjectQualifiedName,
                    StringComparison.OrdinalIgnoreCase);
                if (objectTypeMatches && objectNameMatches)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
