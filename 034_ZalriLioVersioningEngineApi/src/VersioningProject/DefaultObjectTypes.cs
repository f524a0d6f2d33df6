/*
 * Defines two static, fixed lists of database object types. SchemaModel holds 23 entries, and
 * DeployChanges holds four programmable types: DDL triggers, stored procedures, functions and
 * views.
 */
using System.Collections.Generic;

namespace ZalriLio.Versioning.Engine.Api.VersioningProject
{
    public static class DefaultObjectTypes
    {
        public static readonly IReadOnlyCollection<DatabaseObjectType> SchemaModel = new[]
        {
            DatabaseObjectType.Table, DatabaseObjectType.Assembly, DatabaseObjectType.Contract, DatabaseObjectType.Default,
            DatabaseObjectType.EventNotification, DatabaseObjectType.FullTextCatalog, DatabaseObjectType.FullTextStoplist, DatabaseObjectType.MessageType,
            DatabaseObjectType.PartitionFunction, DatabaseObjectType.PartitionScheme, DatabaseObjectType.Queue, DatabaseObjectType.ServiceBinding,
            DatabaseObjectType.Role, DatabaseObjectType.Route, DatabaseObjectType.Rule, DatabaseObjectType.Schema,
            DatabaseObjectType.SearchPropertyList, DatabaseObjectType.Service, DatabaseObjectType.Sequence, DatabaseObjectType.Synonym,
            DatabaseObjectType.User, DatabaseObjectType.UserDefinedType, DatabaseObjectType.XmlSchemaCollection
        };

        /// <summary>
        /// No type appears in both lists. The trailing comma after View is allowed in a C# array
        /// initializer and adds no element.
        /// </summary>
        public static readonly IReadOnlyCollection<DatabaseObjectType> DeployChanges = new[]
        {
            DatabaseObjectType.DdlTrigger, DatabaseObjectType.StoredProcedure, DatabaseObjectType.Function, DatabaseObjectType.View,
        };
    }
}
