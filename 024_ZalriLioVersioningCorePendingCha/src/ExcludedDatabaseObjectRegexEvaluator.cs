/*
 * Reports whether any exclusion item has a type equal to the object's type, ignoring case, and a
 * pattern that matches the object's qualified name. An empty list gives false.
 */
using System;
using System.Collections.Generic;

namespace ZalriLio.Versioning.Core.PendingChanges
{
    public static class ExcludedDatabaseObjectRegexEvaluator
    {
        public static bool DoesObjectMatchAnyInRegex(IEnumerable<DatabaseObjectRegexItem> objectRegexList,
            string objectType, string sqlQualifiedObjectName)
        {
            foreach (var regObj in objectRegexList)
            {
                var objectTypeMatchesRegexObject = objectType.Equals(regObj.SqlObjectType,
                    StringComparison.OrdinalIgnoreCase);
                // The type is checked first so a pattern only runs for items of the same type, and
                // the loop returns at the first match.
                if (objectTypeMatchesRegexObject && regObj.SqlObjectRegEx.IsMatch(sqlQualifiedObjectName))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
