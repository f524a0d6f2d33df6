/*
 * Reads and writes the MS_Description extended property of documented SQL Server objects. Each
 * property location is keyed by an ExtendedPropertyInfo naming a server, a database and up to
 * three type/name levels. The GetExtendedPropertyInfo overloads turn tree nodes or database
 * objects into such keys. GetValue answers from a process-wide cache first and otherwise from a
 * loaded ExtendedProperties collection. SetValue runs an add, update or drop statement and then
 * records the new value in the cache, so later reads see the edit without reloading the
 * properties.
 */
using System;
using System.Collections.Generic;
using ZalriLio.Shared.ComparisonInterfaces.TSql;
using ZalriLio.Shared.SQL.Server;
using ZalriLio.SQLDoc.Engine.ObjectTree;
using ZalriLio.SQLDoc.Engine.Project;
using ZalriLio.SQLCompare.Engine;
using System.Linq;

namespace ZalriLio.SQLDoc.Engine.Descriptions
{
    internal class ExtendedPropertyHelper
    {
        /// <summary>
        /// Static and unbounded; entries stay until ClearCache. Keys compare on server, database
        /// and the six type/name fields but not Info, so an info whose text has changed still hits
        /// the same entry.
        /// </summary>
        public static Dictionary<ExtendedPropertyInfo, string> Cache { get; private set; }

        static ExtendedPropertyHelper()
        {
            Cache = new Dictionary<ExtendedPropertyInfo, string>();
        }

        public static void SetDescription(IProject project, Description description, string newValue)
        {
            SetValue(project, description.Info, newValue);
        }

        public static void SetValue(IProject project, ExtendedPropertyInfo info, string newValue)
        {
            // Blanks the text on the passed info. Only the cache receives newValue afterwards, so
            // readers get the new text through GetValue.
            info.Info = string.Empty;

            // Upsert: counts matching properties with fn_listextendedproperty, then updates when
            // one exists and adds otherwise.
            string query =
                "if (SELECT count(*) \n" +
                "FROM sys.fn_listextendedproperty (@propertyName, @myLevel0Type, @myLevel0Name, @myLevel1Type, @myLevel1Name, @myLevel2Type, @myLevel2Name))> 0 \n" +
                "begin \n" +
                "\tEXEC sp_updateextendedproperty  @propertyName, @propertyValue, @myLevel0Type, @myLevel0Name, @myLevel1Type, @myLevel1Name, @myLevel2Type, @myLevel2Name; \n" +
                "end \n" +
                "else \n" +
                "begin \n" +
                "\tEXEC sp_addextendedproperty @propertyName, @propertyValue, @myLevel0Type, @myLevel0Name, @myLevel1Type, @myLevel1Name, @myLevel2Type, @myLevel2Name; \n" +
                "end";

            // A null or empty newValue switches to a drop guarded by the same existence check, so
            // clearing a description that does not exist does nothing. The cache then stores the
            // null or empty value.
            if (string.IsNullOrEmpty(newValue))
            {
                //delete the extended property
                query =
                    "if (SELECT count(*) \n" +
                    "FROM sys.fn_listextendedproperty (@propertyName, @myLevel0Type, @myLevel0Name, @myLevel1Type, @myLevel1Name, @myLevel2Type, @myLevel2Name))> 0 \n" +
                    "begin \n" +
                    "\tEXEC sp_dropextendedproperty   @propertyName, @myLevel0Type, @myLevel0Name, @myLevel1Type, @myLevel1Name, @myLevel2Type, @myLevel2Name; \n" +
                    "end ";
            }

            SQLServerVersion version = project.SQLQueryExecutor.GetVersion(project);

            string convertedType0 = info.Type0;
            // A major version below 9 predates SQL Server 2005. The comparison ignores case, so
            // "schema" is converted too.
            if (version.Major < 9 && "SCHEMA".Equals(convertedType0, StringComparison.CurrentCultureIgnoreCase))
            {
                //2000 does not understand SCHEMA
                convertedType0 = "USER";
            }

            // Object names and types go in as query parameters rather than being concatenated into
            // the statement text.
            Dictionary<string, string> param = new Dictionary<string, string>()
                                                   {
                                                       {"@propertyName", "MS_Description"},
                                                       {"@myLevel0Type", convertedType0},
                                                       {"@myLevel0Name", info.Name0},
                                                       {"@myLevel1Type", info.Type1},
                                                       {"@myLevel1Name", info.Name1},
                                                       {"@myLevel2Type", info.Type2},
                                                       {"@myLevel2Name", info.Name2},
                                                       {"@propertyValue", newValue}
                                                   };

            SQLQuery.ExecuteSql(project, info.DatabaseName, query, param);

            //Success! Update cache
            if (Cache.ContainsKey(info))
            {
                Cache[info] = newValue;
            }
            else
            {
                Cache.Add(info, newValue);
            }
        }

        public static void ClearCache()
        {
            Cache.Clear();
        }

        public static bool CacheContainsData()
        {
            // Returns true once any value has been written through SetValue since the last
            // ClearCache.
            return Cache != null && Cache.Count > 0;
        }

        public static string GetValue(ExtendedProperties props, ExtendedPropertyInfo info)
        {
            string type0 = info.Type0;
            string type1 = info.Type1;
            string type2 = info.Type2;
            string name0 = info.Name0;
            string name1 = info.Name1;
            string name2 = info.Name2;

            string newInfo = string.Empty;

            // A cached entry wins even when it is null or empty, so a cleared description hides
            // whatever the loaded properties still hold.
            if (Cache.ContainsKey(info))
            {
                newInfo = Cache[info];
            }
            else
            {
                // Looks up the three type/name pairs plus the MS_Description property name. A
                // missing property, a null value or a SQL DBNull leaves the result empty.
                ExtendedProperty desc = props[type0, name0, type1, name1, type2, name2, "MS_Description"];
                if (desc != null && desc.Value != null && desc.Value.GetSQLTypeString()!="DBNull")
                {
                    var str = desc.Value.ToString();

                    newInfo = StripSurroundingApostrophes(str);
               }
            }

            return newInfo;
        }

        /// <summary>
        /// Example: N'abc' becomes abc and 'abc' becomes abc, with one layer removed. A lone ' or
        /// N' comes back unchanged because of the length checks. Doubled apostrophes inside the
        /// text are not collapsed.
        /// </summary>
        public static string StripSurroundingApostrophes(string input)
        {
            if(input.StartsWith("N'") && input.EndsWith("'") && input.Length >= 3)
            {
                input = input.Substring(2, input.Length - 3);
            }
            else if(input.StartsWith("'") && input.EndsWith("'") && input.Length >= 2)
            {
                input = input.Substring(1, input.Length - 2);   
            }

            return input;
        }

        public static ExtendedPropertyInfo GetExtendedPropertyInfo(string serverName, string database, SQLDocObjectType type01, 
            string name0, string name1, SQLDocObjectType type2, string name2)
        {
            var type2Name = SQLDocObjectTypeHelper.GetExtendedPropertyType2(type2);
            return GetExtendedPropertyInfo(serverName, database, type01, name0, name1, type2Name, name2);
        }

        /// <summary>
        /// The level-0 and level-1 type strings both come from the single object type. Info starts
        /// empty and is filled later, for example by Description's constructor.
        /// </summary>
        public static ExtendedPropertyInfo GetExtendedPropertyInfo(string serverName, string database, SQLDocObjectType type01,
            string name0, string name1, string type2Name, string name2)
        {
            var type0 = SQLDocObjectTypeHelper.GetExtendedPropertyType0(type01);
            var type1 = SQLDocObjectTypeHelper.GetExtendedPropertyType1(type01);

            return new ExtendedPropertyInfo(serverName, database,
                type0, name0, type1, name1, type2Name, name2, string.Empty);

        }

        /// <summary>
        /// Primary-key and unique-constraint indexes are keyed with the CheckConstraint sub-object
        /// type instead of an index type. When the object type has no level-1 type, the object's
        /// name goes at level 0 with no level-1 name. Otherwise the owner is level 0 and the name
        /// is level 1; for example, owner dbo and name Orders give name0 dbo and name1 Orders.
        /// </summary>
        public static ExtendedPropertyInfo GetExtendedPropertyInfo(string serverName, string databaseName, SQLDocObjectType type0,
            IDatabaseObject dbo, SQLDocObjectType subobjectType = SQLDocObjectType.None, string subobjectName = null)
        {

            var type1 = SQLDocObjectTypeHelper.GetExtendedPropertyType1(type0);

            if (UseConstraintInsteadOfIndex(dbo, subobjectType, subobjectName))
            {
                subobjectType = SQLDocObjectType.CheckConstraint;
            }

            // A null dbo yields the literal text [NULL] for both the name and the owner.
            var name = dbo != null ? dbo.Name : "[NULL]";
            var owner = dbo != null ? dbo.Owner : "[NULL]";

            if (string.IsNullOrEmpty(type1))
            {
                //not a three level extended property
                return GetExtendedPropertyInfo(serverName, databaseName, type0, name, null, subobjectType, subobjectName);
            }

            return GetExtendedPropertyInfo(serverName, databaseName, type0, owner, name, subobjectType, subobjectName);
        }

        public static ExtendedPropertyInfo GetExtendedPropertyInfo(string serverName, DatabaseObjectNode dbo)
        {
            // The database node itself passes None types and null names, leaving only the server
            // and database to identify the location.
            if (dbo.NodeType == DatabaseObjectNode.NodeTypes.Database)
            {
                return GetExtendedPropertyInfo(
                    serverName, dbo.DatabaseName, SQLDocObjectType.None, null, null
                    , SQLDocObjectType.None, null);
            }

            // Other nodes take the database name from their database ancestor and cast the wrapped
            // comparison object to IDatabaseObject.
            return GetExtendedPropertyInfo(serverName, dbo.GetDatabaseNode().Name, dbo.ObjectType, (IDatabaseObject)dbo.SqlCompareObject);
        }

        public static ExtendedPropertyInfo GetExtendedPropertyInfo(string serverName, 
            DatabaseObjectNode dbo, SQLDocObjectType subobjectType, string subobjectName)
        {
            return GetExtendedPropertyInfo(serverName, dbo.GetDatabaseNode().Name, dbo.ObjectType, (IDatabaseObject)dbo.SqlCompareObject, 
                subobjectType, subobjectName);
        }

        /// <summary>
        /// Returns true only for a ViewTableSuperClass whose named table or view index is a
        /// RelationalIndex flagged as a primary key or unique constraint. Other object types, other
        /// sub-object types, and indexes that are not RelationalIndex return false.
        /// </summary>
        static bool UseConstraintInsteadOfIndex(IDatabaseObject dbo, SQLDocObjectType subobjectType, string subobjectName)
        {
            var table = dbo as ViewTableSuperClass;
            if (table == null)
                return false;

            switch (subobjectType)
            {
                case SQLDocObjectType.Index_Table:
                case SQLDocObjectType.Index_View:
                    var index = table.Indexes[subobjectName] as RelationalIndex;
                    return index != null && (index.PrimaryKey || index.UniqueConstraint);
            }

            return false;
        }
    }

    /// <summary>
    /// Identifies one extended-property location. Equality and hashing use server, database and the
    /// six type/name strings but ignore Info. Because these fields are settable, do not change them
    /// while the object is a Cache key.
    /// </summary>
    public class ExtendedPropertyInfo : IEquatable<ExtendedPropertyInfo>
    {
        public ExtendedPropertyInfo(string serverName, string database, string type0, string name0, string type1, string name1, 
            string type2, string name2, string info)
        {
            ServerName = serverName;
            DatabaseName = database;
            Type0 = type0;
            Type1 = type1;
            Type2 = type2;
            Name0 = name0;
            Name1 = name1;
            Name2 = name2;
            // A null info becomes an empty string.
            Info = info ?? string.Empty;
        }

        public string Info { get; set; }

        public string ServerName { get; set; }

        public string DatabaseName { get; set; }

        public string Type0 { get; set; }

        public string Name0 { get; set; }

        public string Type1 { get; set; }

        public string Name1 { get; set; }

        public string Type2 { get; set; }

        public string Name2 { get; set; }

        #region IEquatable<ExtendedPropertyInfo> Members

        /// <summary>
        /// Each field is compared with string ==, which is ordinal, so names differing only in case
        /// make distinct keys.
        /// </summary>
        public bool Equals(ExtendedPropertyInfo other)
        {
            return (Type0 == other.Type0 && Type1 == other.Type1 && Type2 == other.Type2 && Name0 == other.Name0 &&
                    Name1 == other.Name1 && Name2 == other.Name2 && ServerName == other.ServerName &&
                    DatabaseName == other.DatabaseName);
        }

        #endregion

        public override bool Equals(object o)
        {
            var epi = o as ExtendedPropertyInfo;
            if (epi == null)
            {
                return false;
            }
            return Equals(epi);
        }

        /// <summary>
        /// Hashes the concatenated fields, which matches Equals because equal fields give equal
        /// strings. Different splits such as "ab"+"c" and "a"+"bc" share a hash but Equals still
        /// tells them apart.
        /// </summary>
        public override int GetHashCode()
        {
            var sb = new System.Text.StringBuilder();
            sb.Append(Type0);
            sb.Append(Type1);
            sb.Append(Type2);
            sb.Append(Name0);
            sb.Append(Name1);
            sb.Append(Name2);
            sb.Append(ServerName);
            sb.Append(DatabaseName);
            return sb.ToString().GetHashCode();
        }

    }

}
