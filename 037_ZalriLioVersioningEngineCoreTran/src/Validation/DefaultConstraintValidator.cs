/*
 * Finds constraints in a parsed T-SQL script that were declared without an explicit name. One
 * shared scan, GenerateConstraints, walks every statement of every batch and picks out CREATE
 * TABLE and ALTER TABLE ... ADD statements. FindInvalidConstraints returns that list as it is.
 * ThrowIfInvalid turns the same list into one error per constraint, giving its start line and
 * column.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using ZalriLio.Versioning.Engine.Api.Exceptions;
using ZalriLio.Versioning.Engine.Core.TransactSqlValidation.Parsing;

namespace ZalriLio.Versioning.Engine.Core.TransactSqlValidation.Validation
{
    internal sealed class DefaultConstraintValidator : IDefaultConstraintValidator
    {
        public void ThrowIfInvalid(TSqlScript script)
        {
            // An empty script, or one whose constraints all have names, yields an empty list, so
            // nothing is thrown.
            var invalidConstraints = GenerateConstraints(script);
            if (invalidConstraints.Count == 0)
            {
                return;
            }

            // Every entry shares one message but carries its own StartLine and StartColumn, so all
            // unnamed constraints are reported together instead of only the first.
            var errorList = invalidConstraints
                .Select(invalidConstraint =>
                    new AnonymousFileErrorInfo(
                        "A constraint name must be specified (before the constraint definition eg. CONSTRAINT [MyConstraintName] DEFAULT (0)). This is needed in order to ensure that database builds are deterministic.",
                        invalidConstraint.Constraint.StartLine, invalidConstraint.Constraint.StartColumn));

            throw new SqlParsingException(
                "A constraint name must be specified (before the constraint definition eg. CONSTRAINT [MyConstraintName] DEFAULT (0)). This is needed in order to ensure that database builds are deterministic.",
                errorList);
        }

        /// <summary>
        /// Runs the same scan as ThrowIfInvalid but does not throw; an empty collection means no
        /// unnamed constraint was found.
        /// </summary>
        public IReadOnlyCollection<ConstraintProperties> FindInvalidConstraints(TSqlScript script)
        {
            return GenerateConstraints(script);
        }

        private static List<ConstraintProperties> GenerateConstraints(TSqlScript script)
        {
            // The as-cast gives null for other statement types, and the ?. then drops them, so
            // only ALTER TABLE ... ADD statements that have a Definition remain.
            var alterTableTableElementStatements = script.Batches
                .SelectMany(c => c.Statements, (c, y) => new {c, y})
                .Where(c => (c.y as AlterTableAddTableElementStatement)?.Definition != null)
                .Select(c => c.y as AlterTableAddTableElementStatement)
                .ToList();

            // Table-level constraints of every kind are collected here, not just defaults; the
            // name filter comes later.
            var alterTableConstraints = alterTableTableElementStatements
                .Where(t => t.Definition.TableConstraints.Count != 0)
                .Select(t => new TableProperties(t.Definition, t.SchemaObjectName))
                .ToList();

            var createTableStatements = script.Batches
                .SelectMany(c => c.Statements, (c, y) => new {c, y})
                .Where(c => (c.y as CreateTableStatement)?.Definition != null)
                .Select(c => c.y as CreateTableStatement)
                .ToList();

            // At column level only each column's DefaultConstraint is examined, and each entry
            // records that column's name.
            var createTableColumnDefinitions = createTableStatements
                    .SelectMany(t => t.Definition.ColumnDefinitions, (t, d) => new { t, d })
                    .Where(c => c.d.DefaultConstraint != null && c.d.DefaultConstraint.ConstraintIdentifier == null)
                    .Select(c => new ConstraintProperties(c.d.DefaultConstraint, c.t.SchemaObjectName, c.d.ColumnIdentifier.Value))
                    .ToList();

            var alterTableColumnDefinitions = alterTableTableElementStatements
                .SelectMany(y => y.Definition.ColumnDefinitions, (y, d) => new { y, d })
                .Where(c => c.d.DefaultConstraint != null && c.d.DefaultConstraint.ConstraintIdentifier == null)
                .Select(c => new ConstraintProperties(c.d.DefaultConstraint, c.y.SchemaObjectName, c.d.ColumnIdentifier.Value))
                .ToList();

            var createTableConstraints = createTableStatements
                .Where(t => t.Definition.TableConstraints.Count != 0)
                .Select(t => new TableProperties(t.Definition, t.SchemaObjectName));

            // Table-level entries get null as the column name. Example: CREATE TABLE t (a int
            // DEFAULT 0, CONSTRAINT PK_t PRIMARY KEY (a), UNIQUE (a)) yields the unnamed UNIQUE
            // here and the unnamed default from the column pass, while PK_t is skipped.
            var missingConstraintNames =
                alterTableConstraints
                    .Concat(createTableConstraints)
                    .SelectMany(d => d.Table.TableConstraints, (d, i) => new {d, i})
                    .Where(c => c.i.ConstraintIdentifier == null)
                    .Select(c => new ConstraintProperties(c.i, c.d.SchemaObject, null))
                    .ToList();

            // The order is table-level constraints (ALTER before CREATE), then CREATE column
            // defaults, then ALTER column defaults, not their position in the script.
            return missingConstraintNames.Concat(createTableColumnDefinitions).Concat(alterTableColumnDefinitions).ToList();
        }
    }
}
