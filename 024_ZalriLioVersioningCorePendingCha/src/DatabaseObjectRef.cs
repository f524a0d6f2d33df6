/*
 * Parses and holds a reference to one database object as a type and a qualified name. The type is
 * normalized through CompareObjectTypeMapper so it can be compared against comparison type names,
 * and SqlObjectString rebuilds the "type=name" form.
 */
using System;

namespace ZalriLio.Versioning.Core.PendingChanges
{
    [Serializable]
    public class DatabaseObjectRef
    {
        public DatabaseObjectRef(string sqlObjectString)
        {
            var indexOfEquals = sqlObjectString.IndexOf('=');

            // Requires an '=' with at least one character on each side. For example,
            // "Table=[dbo].[T]" splits into type "Table" and name "[dbo].[T]", while "=x" and
            // "Table=" throw; only the first '=' splits, so a name may itself contain '='.
            if (indexOfEquals <= 0 || indexOfEquals >= sqlObjectString.Length - 1)
            {
                throw new ArgumentException(
                    $"Invalid database object reference string: {sqlObjectString}.");
            }

            var stringSqlObjectType = sqlObjectString.Substring(0, indexOfEquals);

            SqlObjectType = CompareObjectTypeMapper.MapObjectTypeToCompareType(stringSqlObjectType);
            SqlObjectQualifiedName = sqlObjectString.Substring(indexOfEquals + 1,
                sqlObjectString.Length - indexOfEquals - 1);
        }

        public DatabaseObjectRef(string unparsedObjectType, string sqlObjectQualifiedName)
        {
            SqlObjectType = CompareObjectTypeMapper.MapObjectTypeToCompareType(unparsedObjectType);
            SqlObjectQualifiedName = sqlObjectQualifiedName;
        }

        public string SqlObjectType { get; }

        public string SqlObjectQualifiedName { get; }

        public string SqlObjectString => $"{SqlObjectType}={SqlObjectQualifiedName}";
    }
}
