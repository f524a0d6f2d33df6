using System.Collections.Generic;
using ReadyRoll.Comparison;
using ZalriLio.Versioning.Engine.Api;

namespace ZalriLio.Versioning.Core.PendingChanges
{
    public interface IPendingChange
    {
        string QualifiedObjectName { get; }

        string ObjectName { get; }

        string ObjectType { get; }

        string ObjectOwner { get; }


        /// <summary>
        /// True if the object is selected for publish
        /// </summary>
        bool Selected { get; }

        /// <summary>
        /// True if the object is allowed to be selected for publishing
        /// </summary>
        bool IsSelectable { get; }

        ChangeAction Action { get; }

        string ActionText { get; }

        string Summary { get; }

        /// <summary>
        /// Set only for tables whose comparison produced warnings.
        /// </summary>
        bool MayCauseDataLoss { get; }

        /// <summary>
        /// When true, Select alone does not select the underlying difference except for deletes;
        /// ForceSelect does.
        /// </summary>
        bool IsObjectUnderDeployChangesControl { get; }

        bool IsExcludedByRegex { get; }

        string SqlQualifiedObjectName { get; }

        /// <summary>
        /// Selection state set when the change was created, before any user Select call.
        /// </summary>
        bool InitiallySelected { get; }

        void Select(bool selected);

        void ForceSelect(bool selected);

        /// <summary>
        /// Re-applies the initial selection rules against the given exclusion list.
        /// </summary>
        void ResetSelection(IEnumerable<DatabaseObjectRef> excludedObjectRefs);
    }
}
