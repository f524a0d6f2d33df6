/*
 * Pairs a parsed constraint with its table's schema object and column name, and exposes the schema
 * and table names plus primary-key and default-constraint flags.
 */
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace ZalriLio.Versioning.Engine.Core.TransactSqlValidation.Validation
{
    public sealed class ConstraintProperties
    {
        internal ConstraintProperties(ConstraintDefinition constraint, SchemaObjectName schemaObject,
            string columnName)
        {
            Constraint = constraint;
            SchemaObject = schemaObject;
            // This must run after Constraint is set, because IsDefaultConstraint reads it. A null
            // columnName falls back to a default constraint's own column and stays null for any
            // other constraint type.
            ColumnName = columnName ?? (IsDefaultConstraint ? ((DefaultConstraintDefinition) Constraint).Column.Value : null);
        }

        public ConstraintDefinition Constraint { get; set; }
        public SchemaObjectName SchemaObject { get; set; }

        /// <summary>
        ///     Unquoted column name
        /// </summary>
        public string ColumnName { get; set; }

        public string SchemaName => SchemaObject.SchemaIdentifier.Value;
        public string TableName => SchemaObject.BaseIdentifier.Value;

        /// <summary>
        /// True only for a UniqueConstraintDefinition flagged as a primary key. Plain UNIQUE,
        /// CHECK, DEFAULT and foreign-key constraints all give false.
        /// </summary>
        public bool IsPrimaryKey
        {
            get
            {
                var unique = Constraint as UniqueConstraintDefinition;
                return unique != null && unique.IsPrimaryKey;
            }
        }

        public bool IsDefaultConstraint => Constraint is DefaultConstraintDefinition;
    }
}
