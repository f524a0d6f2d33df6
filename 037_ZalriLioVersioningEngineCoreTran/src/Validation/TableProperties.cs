/*
 * Pairs a table definition with its table's schema-qualified name, so unnamed table-level
 * constraints can be reported against that table.
 */
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace ZalriLio.Versioning.Engine.Core.TransactSqlValidation.Validation
{
    internal sealed class TableProperties
    {
        public TableProperties(TableDefinition table, SchemaObjectName schemaObject)
        {
            Table = table;
            SchemaObject = schemaObject;
        }

        public TableDefinition Table { get; }
        public SchemaObjectName SchemaObject { get; }
    }
}
