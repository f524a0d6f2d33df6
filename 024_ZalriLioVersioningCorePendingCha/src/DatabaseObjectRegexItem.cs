/*
 * Pairs a database object type, normalized through CompareObjectTypeMapper, with a regular
 * expression that ExcludedDatabaseObjectRegexEvaluator matches against qualified object names.
 */
using System;
using System.Text.RegularExpressions;

namespace ZalriLio.Versioning.Core.PendingChanges
{
    [Serializable]
    public class DatabaseObjectRegexItem
    {
        public DatabaseObjectRegexItem(string unparsedObjectType, Regex sqlObjectRegEx)
        {
            SqlObjectType = CompareObjectTypeMapper.MapObjectTypeToCompareType(unparsedObjectType);
            SqlObjectRegEx = sqlObjectRegEx;
        }

        public string SqlObjectType { get; }

        public Regex SqlObjectRegEx { get; }
    }
}
