/*
 * Key that identifies a database object by type, owner and name. It is built either from a
 * comparison difference or from a pending change, so both can be looked up in one dictionary.
 * Equality and hashing both apply OrdinalIgnoreCase to every part, which keeps them consistent.
 */
using System;
using ReadyRoll.Comparison;
using ZalriLio.Versioning.Engine.Api;

namespace ZalriLio.Versioning.Core.PendingChanges
{
    /// <summary>
    /// Object type, owner and name, so a difference and a pending change for the same object match
    /// as dictionary keys; all three compare ignoring case.
    /// </summary>
    public sealed class DifferenceSummary : IEquatable<DifferenceSummary>
    {
        /// <summary>
        /// Null parts become empty strings, so Equals and GetHashCode never see null, and a null
        /// owner matches an empty one.
        /// </summary>
        private DifferenceSummary(string objectType, string owner, string name)
        {
            ObjectType = objectType ?? string.Empty;
            Owner = owner ?? string.Empty;
            Name = name ?? string.Empty;
        }

        public string ObjectType { get; }

        public string Owner { get; }

        public string Name { get; }

        public static DifferenceSummary FromDifference(DatabaseObjectType objectType, IDatabaseObject databaseObject)
        {
            // The type is the enum member's name from ToString, so it matches a pending change
            // only where that change's ObjectType spells the same name, ignoring case.
            return new DifferenceSummary(objectType.ToString(), databaseObject.Owner, databaseObject.Name);
        }

        public static DifferenceSummary FromPendingChange(IPendingChange pendingChange)
        {
            return new DifferenceSummary(pendingChange.ObjectType, pendingChange.ObjectOwner, pendingChange.ObjectName);
        }

        public bool Equals(DifferenceSummary other)
        {
            return other != null
                && StringComparer.OrdinalIgnoreCase.Equals(ObjectType, other.ObjectType)
                && StringComparer.OrdinalIgnoreCase.Equals(Owner, other.Owner)
                && StringComparer.OrdinalIgnoreCase.Equals(Name, other.Name);
        }

        public override bool Equals(object obj) => Equals(obj as DifferenceSummary);

        public override int GetHashCode()
        {
            // Each part is hashed with the same comparer Equals uses, e.g. 'dbo' and 'DBO' hash
            // alike, as equal keys must.
            return HashCode.Combine(StringComparer.OrdinalIgnoreCase.GetHashCode(ObjectType),
                StringComparer.OrdinalIgnoreCase.GetHashCode(Owner), StringComparer.OrdinalIgnoreCase.GetHashCode(Name));
        }
    }
}
