/*
 * Builds a PendingDataChange from a data difference. It fills identity and summary, decides action
 * and selectability, computes the initial selection, then prefixes a size warning. The order
 * matters: the action step reads SchemaPendingChange, initial selection reads IsSelectable, and
 * the size check reads RowCount through SyncObject.
 */
using System;
using System.Collections.Generic;

using ReadyRoll.Comparison;

using ZalriLio.Versioning.Engine.Api;

namespace ZalriLio.Versioning.Core.PendingChanges
{
    internal static class PendingDataChangeFactory
    {
        public static PendingDataChange CreatePendingDataChange(IDatabaseDataDifference syncObject, string summaryText, List<DatabaseObjectRef> excludedObjectList, string columnListToInclude, PendingSchemaChange structurePendingChange, long tableSize)
        {
            // Any deleted row marks the change as possibly losing data and puts a warning line
            // before the summary.
            var includesDataLoss = syncObject.DifferencesSummary.DifferenceCount(DatabaseDataDifferenceType.Deletions) != 0;
            var summaryWarningPrefix = includesDataLoss ? "WARNING: Data loss may result from this change.\r\n" : "";

            var pendingChange =
                new PendingDataChange
                {
                    ObjectType = "Data",
                    ObjectOwner = syncObject.TableMapping.Object1.Owner,
                    ObjectName = syncObject.TableMapping.Object1.Name,
                    ColumnListToInclude = columnListToInclude,
                    TableSize = tableSize,
                    MayCauseDataLoss = includesDataLoss,
                    SchemaPendingChange = structurePendingChange,
                    Summary = summaryWarningPrefix + summaryText,
                    SyncObject = syncObject
                };

            SetSelectableChangeAction(pendingChange, syncObject);

            PendingChangesSelectionHelpers.SetInitialSelection(pendingChange, excludedObjectList);

            // Prefixes stack, so a finished summary can read: the size warning, then the structure
            // note, then the data-loss warning, then the row lines.
            if (pendingChange.IsTableOversized)
            {
                pendingChange.Summary =
                    $"WARNING: This table contains a large amount of data ({pendingChange.RowCount} rows totalling {Math.Round(_convertKilobytesToMegabytes(pendingChange.TableSize), 1)}MB), which may affect build and deployment performance if imported.\r\n"
                    + pendingChange.Summary;
            }

            return pendingChange;
        }

        private static void SetSelectableChangeAction(PendingDataChange pendingChange, IDatabaseDataDifference syncObject)
        {
            // With no differences the change gets action None and is not selectable, so
            // SetInitialSelection leaves it unselected.
            if (syncObject.DifferencesSummary.DifferenceCount() == 0)
            {
                pendingChange.Action = ChangeAction.None;
                pendingChange.IsSelectable = false;
            }
            else
            {
                // AddToProject only when deletions, updates and identical rows all count zero. For
                // example, 10 insertions alone give AddToProject, while 10 insertions and 1
                // identical row give ModifyInProject.
                if (syncObject.DifferencesSummary.DifferenceCount(DatabaseDataDifferenceType.Deletions) == 0
                    && syncObject.DifferencesSummary.DifferenceCount(DatabaseDataDifferenceType.Updates) == 0
                    && syncObject.DifferencesSummary.DifferenceCount(DatabaseDataDifferenceType.Identical) == 0)
                {
                    pendingChange.Action = ChangeAction.AddToProject;
                }
                else
                {
                    pendingChange.Action = ChangeAction.ModifyInProject;
                }

                // The data change cannot be selected while its table still has a structural change
                // whose action is not None, and the note asks for the structure to be imported
                // first.
                var isRequiredStructuralChangePending = pendingChange.SchemaPendingChange != null &&
                                                        pendingChange.SchemaPendingChange.Action !=
                                                        ChangeAction.None;

                if (isRequiredStructuralChangePending)
                    pendingChange.Summary =
                        "NOTE: To import this data change, please import the Table's structural change first.\r\n"
                        + pendingChange.Summary;

                pendingChange.IsSelectable = !isRequiredStructuralChangePending;
            }
        }

        private static double _convertKilobytesToMegabytes(long kilobytes)
        {
            // Divides by a float, so 1536 KB gives 1.5; the caller rounds the result to one
            // decimal.
            return kilobytes / 1024f;
        }
    }
}
