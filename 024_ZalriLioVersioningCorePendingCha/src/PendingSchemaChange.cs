/*
 * Wraps one comparison difference as a pending change and passes the user's selection on to that
 * difference, and a factory builds such changes. The factory takes the owner and name from
 * whichever side of the difference holds the object, maps the difference type to an action and
 * selectability, and flags possible data loss. It then checks the regex exclusions and finally
 * sets the initial selection. Selecting records the choice locally but passes it on to SyncObject
 * only when the object is outside deploy-changes control, when the selection is forced, or when
 * the action deletes from the project.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ReadyRoll.Comparison;
using ReadyRoll.Comparison.Facade;
using ZalriLio.Versioning.Engine.Api;
using ZalriLio.Versioning.Engine.Api.VersioningProject;

namespace ZalriLio.Versioning.Core.PendingChanges
{
    public class PendingSchemaChange : PendingChange
    {
        /// <summary>
        /// Holds the requested choice even when it is not passed on, so Selected can report true
        /// while SyncObject.Selected stays false.
        /// </summary>
        private bool _selected;
        public IComparisonOptions Options { get; set; }
        public IDatabaseDifference SyncObject { get; set; }

        public IDatabaseObject CatalogObject { get; set; }

        public string SourceSql
        {
            // Scripts the first-side object with the current Options on every read; nothing is
            // cached.
            get { return ((ITSqlObject)SyncObject.ObjectIn1).ScriptObject(Options).ToString(); }
        }

        public string DestinationSql
        {
            get { return ((ITSqlObject)SyncObject.ObjectIn2).ScriptObject(Options).ToString(); }
        }

        public override bool Selected
        {
            get
            {
                return _selected;
            }
        }

        public override void Select(bool selected)
        {
            SelectImpl(selected, force: false);
        }

        public override void ForceSelect(bool selected)
        {
            SelectImpl(selected, force: true);
        }

        private void SelectImpl(bool selected, bool force)
        {
            _selected = selected;
            // For example, an object under deploy-changes control with action ModifyInProject:
            // Select(true) sets _selected true but SyncObject.Selected false, while
            // ForceSelect(true) sets both true. Deselecting always clears both, because the whole
            // condition is combined with _selected.
            SyncObject.Selected = (!IsObjectUnderDeployChangesControl || force || Action == ChangeAction.DeleteFromProject) && _selected;
        }
    }

    public static class PendingSchemaChangeFactory
    {
        public static PendingSchemaChange CreatePendingChange(IComparisonOptions options, IDatabaseDifference syncObject,
                                                              string summaryText, string warningText,
                                                              IEnumerable<DatabaseObjectRef> excludedObjectList,
                                                              IEnumerable<DatabaseObjectRegexItem> excludedObjectRegex,
                                                              bool usingDeployChanges)
        {
            // A non-empty warning counts as data loss only for tables, so warnings on other object
            // types leave MayCauseDataLoss false.
            var possibleDataLoss = (warningText.Length > 0 && syncObject.ObjectType == DatabaseObjectType.Table);

            string summaryString = ((possibleDataLoss) ? ("WARNING: Data loss may result from this change.\r\n") : (string.Empty)) + summaryText;

            PendingSchemaChange pendingChange = new PendingSchemaChange
            {
                Options = options,
                ObjectType = syncObject.ObjectType.ToString(),
                MayCauseDataLoss = possibleDataLoss,
                IsObjectUnderDeployChangesControl = usingDeployChanges,
                SyncObject = syncObject,
                CatalogObject = null,
                Summary = summaryString,
            };

            // ObjectIn2 is null when the object exists only on the first side, so the owner and
            // name are read from ObjectIn1 there; otherwise the second side's values are used.
            if (syncObject.ObjectIn2 == null)
            {
                pendingChange.ObjectOwner = ((ITSqlObject)syncObject.ObjectIn1).Owner;
                pendingChange.ObjectName = ((ITSqlObject)syncObject.ObjectIn1).Name;
            }
            else
            {
                pendingChange.ObjectOwner = ((ITSqlObject)syncObject.ObjectIn2).Owner;
                pendingChange.ObjectName = ((ITSqlObject)syncObject.ObjectIn2).Name;
            }


            // Identical objects get no action and cannot be selected. Different, InConnection and
            // InScript map to modify, add and delete in the project, and any other type throws.
            if (syncObject.Type == DatabaseDifferenceType.Identical)
            {
                pendingChange.Action = ChangeAction.None;
                pendingChange.IsSelectable = false;
            }
            else if (syncObject.Type == DatabaseDifferenceType.Different)
            {
                pendingChange.Action = ChangeAction.ModifyInProject;
                pendingChange.Summary = summaryText;
                pendingChange.IsSelectable = true;
            }
            else if (syncObject.Type == DatabaseDifferenceType.InConnection)
            {
                pendingChange.Action = ChangeAction.AddToProject;
                pendingChange.IsSelectable = true;
            }
            else if (syncObject.Type == DatabaseDifferenceType.InScript)
            {
                pendingChange.Action = ChangeAction.DeleteFromProject;
                pendingChange.IsSelectable = true;
            }
            else
            {
                throw new InvalidOperationException("Unknown change scenario detected.");
            }

            pendingChange.IsExcludedByRegex = ExcludedDatabaseObjectRegexEvaluator.DoesObjectMatchAnyInRegex(excludedObjectRegex, pendingChange.ObjectType, pendingChange.SqlQualifiedObjectName);

            // Runs last, once action, selectability and regex exclusion have all been set on the
            // change.
            PendingChangesSelectionHelpers.SetInitialSelection(pendingChange, excludedObjectList);

            return pendingChange;
        }
    }
}
