/*
 * Finds the comparison difference that matches a pending change by object type and name, falling
 * back through other spellings of the name.
 */
using ReadyRoll.Comparison;

using System;
using System.Linq;

namespace ZalriLio.Versioning.Core.PendingChanges
{
    public static class DifferencesExtensions
    {
        public static IDatabaseDifference FindMatchingObject(this IDatabaseDifferences differences,
            IPendingChange pendingChange)
        {
            // Tries three name forms in turn and stops at the first hit: the bracketed qualified
            // name such as "[dbo].[Table1]", then the bare "Table1", then "[Table1]".
            return FindMatchingObject(differences, pendingChange.ObjectType, pendingChange.SqlQualifiedObjectName) ??
                   FindMatchingObject(differences, pendingChange.ObjectType, pendingChange.ObjectName) ??
                   FindMatchingObject(differences, pendingChange.ObjectType, $"[{pendingChange.ObjectName}]");
        }

        private static IDatabaseDifference FindMatchingObject(IDatabaseDifferences differences, string objectType,
            string sqlQualifiedObjectName)
        {
            // Type and name are both compared ignoring case, and SingleOrDefault throws if more
            // than one difference matches the same pair.
            return differences
                .SingleOrDefault(dbObject =>
                    dbObject.ObjectType.ToString().Equals(objectType, StringComparison.InvariantCultureIgnoreCase) &&
                    dbObject.Name.Equals(sqlQualifiedObjectName, StringComparison.InvariantCultureIgnoreCase));
        }
    }
}
