/*
 * Base for a change shown for import. It holds object identity, action, summary and selection
 * flags, while each subclass decides where the Selected state is stored. ResetSelection recomputes
 * the initial selection from selectability, the regex exclusion flag and an explicit exclusion
 * list.
 */
using System.Collections.Generic;

using ZalriLio.Versioning.Core.Infrastructure.Extensions;
using ZalriLio.Versioning.Engine.Api;

namespace ZalriLio.Versioning.Core.PendingChanges
{
    /// <summary>
    /// A database object or data change deployable with ReadyRoll
    /// </summary>
    public abstract class PendingChange : IPendingChange
    {
        public abstract bool Selected { get; }

        public abstract void Select(bool selected);

        public abstract void ForceSelect(bool selected);

        /// <summary>
        /// e.g. [dbo].[Table1]
        /// </summary>
        public string SqlQualifiedObjectName => !string.IsNullOrEmpty(ObjectOwner) ? $"[{ObjectOwner}].[{ObjectName}]" : $"[{ObjectName}]";

        public bool InitiallySelected { get; set; }

        public bool IsExcludedByRegex { get; set; }

        public bool IsObjectUnderDeployChangesControl { get; set; }

        public string ObjectType { get; set; }

        public ChangeAction Action { get; set; }

        public string ActionText => Action.GetDescription();

        public bool MayCauseDataLoss { get; set; }

        public string ObjectName { get; set; }

        public string ObjectOwner { get; set; }

        /// <summary>
        /// e.g. dbo.Table1
        /// </summary>
        public string QualifiedObjectName => (!string.IsNullOrEmpty(ObjectOwner) ? ObjectOwner + "." : "") + ObjectName;

        public string Summary { get; set; }

        public bool IsSelectable { get; set; }

        /// <summary>
        /// IsSelectable and IsExcludedByRegex must be set before this call, because both feed the
        /// computed initial selection.
        /// </summary>
        public void ResetSelection(IEnumerable<DatabaseObjectRef> excludedObjectRefs)
        {
            PendingChangesSelectionHelpers.SetInitialSelection(this, excludedObjectRefs);
        }
    }
}
