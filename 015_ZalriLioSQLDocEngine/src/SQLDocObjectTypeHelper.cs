using System;
using System.Collections.Generic;
using System.Reflection;
using ZalriLio.DependencyViewer.Engine;
using ZalriLio.SQLCompare.Engine;

namespace ZalriLio.SQLDoc.Engine
{
    /// <summary>
    /// Reads the labels that the SQLDocObjectTypeDescription attributes give each object type, and
    /// maps object types to the level types of extended properties.
    /// </summary>
    internal static class SQLDocObjectTypeHelper
    {
        /// <summary>
        /// Appended to a type's file name prefix to name the page listing all objects of that type.
        /// </summary>
        public const string ListFileSuffix = "_List";

        private static readonly Dictionary<SQLDocObjectType, SQLDocObjectTypeDescription> s_Descriptions = ReadDescriptions();

        private static Dictionary<SQLDocObjectType, SQLDocObjectTypeDescription> ReadDescriptions()
        {
            var descriptions = new Dictionary<SQLDocObjectType, SQLDocObjectTypeDescription>();
            foreach (FieldInfo field in typeof(SQLDocObjectType).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                var description = field.GetCustomAttribute<SQLDocObjectTypeDescription>();
                if (description != null)
                {
                    descriptions[(SQLDocObjectType)field.GetValue(null)] = description;
                }
            }
            return descriptions;
        }

        private static SQLDocObjectTypeDescription Describe(SQLDocObjectType type)
        {
            SQLDocObjectTypeDescription description;
            return s_Descriptions.TryGetValue(type, out description) ? description : s_Descriptions[SQLDocObjectType.Unknown];
        }

        public static string GetTextSingular(SQLDocObjectType type)
        {
            return Describe(type).SingleName;
        }

        public static string GetTextPlural(SQLDocObjectType type)
        {
            return Describe(type).PluralName;
        }

        public static string GetFileNamePrefix(SQLDocObjectType type)
        {
            return Describe(type).FileNamePrefix;
        }

        /// <summary>
        /// The label of the property naming an object's owner, e.g. "Schema" or "Authorization".
        /// </summary>
        public static string GetTypeOfOwner(SQLDocObjectType type)
        {
            return Describe(type).TypeOfOwner;
        }

        /// <summary>
        /// Whether the type has its own entry on a database's main index page.
        /// </summary>
        public static bool IsAvailableOnMainIndex(this SQLDocObjectType type)
        {
            return Describe(type).DisplayOnMainIndex;
        }

        /// <summary>
        /// The sort value of a comparison-engine object type: objects sort by type in the order of
        /// the SQLDocObjectType values their types convert to.
        /// </summary>
        public static int GetValue(ObjectType type)
        {
            return (int)ConvertToObjectType(ObjectTypeHelper.GetDVObjectTypeFor(type), null);
        }

        public static SQLDocObjectType ConvertToObjectType(IDatabaseObjectWrapper wrapper)
        {
            if (wrapper == null)
            {
                return SQLDocObjectType.Unknown;
            }
            return ConvertToObjectType(wrapper.ObjectType, wrapper.Object == null ? null : wrapper.Object.Wrapped);
        }

        /// <summary>
        /// The kinds that SQL Doc splits further (functions, roles, types) are told apart by the
        /// comparison-engine object when there is one; triggers and indexes are taken as a table's.
        /// </summary>
        public static SQLDocObjectType ConvertToObjectType(DependencyViewerObjectType type, object compareObject)
        {
            switch (type)
            {
                case DependencyViewerObjectType.Unknown:
                    return SQLDocObjectType.Unknown;
                case DependencyViewerObjectType.Function:
                    var function = compareObject as Function;
                    return function != null && function.ReturnFields != null && function.ReturnFields.Count > 0
                        ? SQLDocObjectType.Function_Table
                        : SQLDocObjectType.Function_Scalar;
                case DependencyViewerObjectType.Role:
                    // Only application roles have a default schema.
                    var role = compareObject as Role;
                    return role != null && !string.IsNullOrEmpty(role.DefaultSchema) ? SQLDocObjectType.Role_App : SQLDocObjectType.Role_Database;
                case DependencyViewerObjectType.Trigger:
                    return SQLDocObjectType.Trigger_Table;
                case DependencyViewerObjectType.UserDefinedType:
                    var udt = compareObject as UserDefinedType;
                    if (udt != null && udt.TypeTable != null)
                    {
                        return SQLDocObjectType.UserDefinedTableType;
                    }
                    return udt != null && udt.SqlType != SqlType.CLRUserDefinedType ? SQLDocObjectType.UserDefinedDataType : SQLDocObjectType.UserDefinedType;
                case DependencyViewerObjectType.Index:
                    return SQLDocObjectType.Index_Table;
                case DependencyViewerObjectType.ForeignKey:
                    return SQLDocObjectType.ForeignKey_Table;
                default:
                    // The remaining kinds carry the same numbers in both enumerations.
                    return Enum.IsDefined(typeof(SQLDocObjectType), (int)type) ? (SQLDocObjectType)(int)type : SQLDocObjectType.Unknown;
            }
        }

        /// <summary>
        /// The level-0 type of an object's extended properties: SCHEMA for objects a schema owns,
        /// the object's own type for database-level objects, null for the database itself.
        /// </summary>
        public static string GetExtendedPropertyType0(SQLDocObjectType type)
        {
            return GetExtendedPropertyType1(type) != null ? "SCHEMA" : GetDatabaseLevelType(type);
        }

        /// <summary>
        /// The level-1 type of an object a schema owns (e.g. TABLE); null for any other object.
        /// </summary>
        public static string GetExtendedPropertyType1(SQLDocObjectType type)
        {
            switch (type)
            {
                case SQLDocObjectType.Table:
                    return "TABLE";
                case SQLDocObjectType.View:
                    return "VIEW";
                case SQLDocObjectType.StoredProcedure:
                    return "PROCEDURE";
                case SQLDocObjectType.Function_Scalar:
                case SQLDocObjectType.Function_Table:
                case SQLDocObjectType.Function_Other:
                    return "FUNCTION";
                case SQLDocObjectType.Function_Aggregate:
                    return "AGGREGATE";
                case SQLDocObjectType.Default:
                    return "DEFAULT";
                case SQLDocObjectType.Rule:
                    return "RULE";
                case SQLDocObjectType.Synonym:
                    return "SYNONYM";
                case SQLDocObjectType.Queue:
                    return "QUEUE";
                case SQLDocObjectType.XmlSchemaCollection:
                    return "XML SCHEMA COLLECTION";
                case SQLDocObjectType.Sequence:
                    return "SEQUENCE";
                case SQLDocObjectType.UserDefinedType:
                case SQLDocObjectType.UserDefinedDataType:
                case SQLDocObjectType.UserDefinedTableType:
                    return "TYPE";
                default:
                    return null;
            }
        }

        /// <summary>
        /// The level-2 type of a part of an object (a column, index, trigger, ...); null for None.
        /// </summary>
        public static string GetExtendedPropertyType2(SQLDocObjectType type)
        {
            switch (type)
            {
                case SQLDocObjectType.Field:
                    return "COLUMN";
                case SQLDocObjectType.Parameter:
                    return "PARAMETER";
                case SQLDocObjectType.Index_Table:
                case SQLDocObjectType.Index_View:
                    return "INDEX";
                case SQLDocObjectType.Trigger_Table:
                case SQLDocObjectType.Trigger_View:
                    return "TRIGGER";
                case SQLDocObjectType.CheckConstraint:
                case SQLDocObjectType.ForeignKey_Table:
                case SQLDocObjectType.Default:
                    return "CONSTRAINT";
                case SQLDocObjectType.EventNotification:
                    return "EVENT NOTIFICATION";
                default:
                    return null;
            }
        }

        private static string GetDatabaseLevelType(SQLDocObjectType type)
        {
            switch (type)
            {
                case SQLDocObjectType.Schema:
                    return "SCHEMA";
                case SQLDocObjectType.User:
                    return "USER";
                case SQLDocObjectType.Assembly:
                    return "ASSEMBLY";
                case SQLDocObjectType.DdlTrigger:
                    return "TRIGGER";
                case SQLDocObjectType.MessageType:
                    return "MESSAGE TYPE";
                case SQLDocObjectType.Contract:
                    return "CONTRACT";
                case SQLDocObjectType.Service:
                    return "SERVICE";
                case SQLDocObjectType.Route:
                    return "ROUTE";
                case SQLDocObjectType.ServiceBinding:
                    return "REMOTE SERVICE BINDING";
                case SQLDocObjectType.EventNotification:
                    return "EVENT NOTIFICATION";
                case SQLDocObjectType.PartitionScheme:
                    return "PARTITION SCHEME";
                case SQLDocObjectType.PartitionFunction:
                    return "PARTITION FUNCTION";
                case SQLDocObjectType.FileGroup:
                    return "FILEGROUP";
                case SQLDocObjectType.Role_App:
                case SQLDocObjectType.Role_Database:
                    return "ROLE";
                default:
                    return null;
            }
        }
    }
}
