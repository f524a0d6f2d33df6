/*
 * Reformats a generated data-comparison T-SQL script by parsing it, changing the parsed batch
 * list, and writing it out again. When baseline pending changes are given, each batch that
 * modifies a matching table is wrapped in an IF batch built from a resource template. A leading
 * batch that starts with a SET predicate statement is then dropped. Finally the script is printed
 * to text with optional prefix and suffix, parsed again and written to the supplied writer. The
 * two private helpers mutate the same TSqlScript in place, and baseline wrapping runs before the
 * first-batch removal.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using ZalriLio.Versioning.Core.Infrastructure.Extensions;
using ZalriLio.Versioning.Core.PendingChanges;
using ZalriLio.Versioning.Core.SqlCompare.Properties;
using ZalriLio.Versioning.Core.TransactSql;
using ZalriLio.Versioning.Engine.Api.TransactSql;
using ZalriLio.Versioning.Engine.Core.TransactSqlValidation.Parsing;

namespace ZalriLio.Versioning.Core.SqlCompare
{
    internal sealed class CompareDataScriptFormatter : ICompareDataScriptFormatter
    {
        /// <summary>
        /// The parser, writer and identifier factory are set once by the constructor and never
        /// reassigned.
        /// </summary>
        private readonly ITransactSqlScriptParser _transactSqlScriptParser;
        private readonly ITransactSqlStatementFactory _transactSqlStatementFactory;
        private readonly ITransactSqlWriter _transactSqlWriter;

        public CompareDataScriptFormatter(
            ITransactSqlScriptParser transactSqlScriptParser,
            ITransactSqlWriter transactSqlWriter,
            ITransactSqlStatementFactory transactSqlStatementFactory)
        {
            _transactSqlScriptParser = transactSqlScriptParser;
            _transactSqlWriter = transactSqlWriter;
            _transactSqlStatementFactory = transactSqlStatementFactory;
        }

        /// <summary>
        /// Each supplier is called once. The reader is called before parsing, and the writer only
        /// after all tree changes. Both are disposed by their using blocks. Baseline wrapping runs
        /// only when baselineChanges is non-null and has at least one element.
        /// </summary>
        public void ReformatSql(Func<TextReader> readerSupplier, Func<TextWriter> writerSupplier, SqlDsp sqlDsp,
            IEnumerable<IPendingChange> baselineChanges, string prefixText = "", string suffixText = "")
        {
            TSqlScript script;
            using (var reader = readerSupplier())
            {
                // Parsing happens inside the using block because the reader must stay open until
                // the parse finishes.
                script = _transactSqlScriptParser.ParseScriptFragment(reader, sqlDsp);
            }

            if (baselineChanges != null && baselineChanges.Count() != 0)
                _addBaselineDataObjectConditional(ref script, sqlDsp, baselineChanges);

            // Validation messes up the "PredicateSetStatement" first batch, so if the script starts with one of those statements,
            // drop the first batch
            _removeFirstBatchIfSetStatements(ref script);

            // remove any whitespacing on each individual batch and concatenate any tokens to prevent inadvertient GO whitespacing issues
            script = _transactSqlScriptParser.ParseScriptFragment(
                new StringReader(prefixText + _transactSqlWriter.WriteFragmentToString(script, sqlDsp) + suffixText), sqlDsp);

            using (var writer = writerSupplier())
            {
                // Writes the re-parsed script, which now holds whatever the prefix and suffix text
                // parsed into.
                _transactSqlWriter.WriteFragmentToStream(script, writer);
            }
        }

        /// <summary>
        /// Expects at least one batch with at least one statement, because First throws
        /// InvalidOperationException otherwise. Only the first batch is checked, and it is removed
        /// whole, including any statements after its leading SET.
        /// </summary>
        private static void _removeFirstBatchIfSetStatements(ref TSqlScript script)
        {
            if (
                script.Batches.First().Statements.First() is PredicateSetStatement)
                script.Batches.Remove(script.Batches.First());
        }

        /// <summary>
        /// Collects (batch, target table) pairs from progressively weaker sources. A new source is
        /// added only while there are fewer distinct batches than baseline changes. Each batch
        /// matching a change is then replaced by an IF batch whose THEN block holds that batch's
        /// statements.
        /// </summary>
        private void _addBaselineDataObjectConditional(ref TSqlScript script, SqlDsp sqlDsp,
            IEnumerable<IPendingChange> baselineChanges)
        {
            // The first source is INSERT statements whose target is a NamedTableReference; inserts
            // into any other kind of target are not collected.
            var datamodificationObjects =
                script.Batches.SelectMany(b => b.Statements, (b, s) => new {b, s})
                    .Where(b => b.s is InsertStatement && ((InsertStatement) b.s).InsertSpecification.Target is NamedTableReference)
                    .Select(b => new {Batch = b.b, SchemaObject = ((NamedTableReference) ((InsertStatement) b.s).InsertSpecification.Target).SchemaObject})
                    .ToList();


            // If a comparison for a table is BEFORE the where clause is applied then it will try to insert an existing
            // record due to the constraint. So we must make the data modification conditional.
            if (datamodificationObjects.GroupBy(b => b.Batch).Count() < baselineChanges.Count())
            {
                // Example: with three baseline changes but inserts found in only two batches,
                // UPDATE targets are added. A batch that already held an insert may now appear in
                // more than one pair.
                datamodificationObjects = datamodificationObjects.Concat(
                    script.Batches.SelectMany(b => b.Statements, (b, s) => new {b, s})
                            .Where(b => b.s is UpdateStatement && ((UpdateStatement) b.s).UpdateSpecification.Target is NamedTableReference)
                            .Select(b => new {Batch = b.b, SchemaObject = ((NamedTableReference) ((UpdateStatement) b.s).UpdateSpecification.Target).SchemaObject}))
                    .ToList();
            }

            if (datamodificationObjects.GroupBy(b => b.Batch).Count() < baselineChanges.Count())
            {
                // Only SET IDENTITY_INSERT statements with IsOn set are taken, so the matching OFF
                // statement adds nothing.
                datamodificationObjects =
                    datamodificationObjects.Concat(
                            script.Batches.SelectMany(b => b.Statements, (b, s) => new {b, s})
                                .Where(b => b.s is SetIdentityInsertStatement && ((SetIdentityInsertStatement) b.s).IsOn)
                                .Select(b => new {Batch = b.b, SchemaObject = ((SetIdentityInsertStatement) b.s).Table}))
                        .ToList();
            }

            if (datamodificationObjects.GroupBy(b => b.Batch).Count() < baselineChanges.Count())
            {
                // The last source is PRINT statements whose argument is a parenthesised string
                // literal; here the table name comes from the message text, not from a statement
                // target.
                foreach (var batchData in
                 script.Batches.SelectMany(b => b.Statements, (b, p) => new {b, p})
                                .Where(
                                 b => b.p is PrintStatement && ((PrintStatement)b.p).Expression is ParenthesisExpression &&
                                      ((ParenthesisExpression)((PrintStatement)b.p).Expression).Expression is StringLiteral)
                                .Select(b => new
                                                 {
                                                     b.b,
                                                     PrintString = ((StringLiteral)((ParenthesisExpression)((PrintStatement)b.p).Expression).Expression).Value
                                                 })
                                .ToList())
                {

                    // The text from After is prefixed with "[" again, so objectName is never empty
                    // and the dot test decides whether a two-part name is present.
                    var objectName = "[" + batchData.PrintString.After("[");

                    if (objectName.Length != 0 && objectName.IndexOf('.') > 0)
                    {
                        var schema = objectName.Split('.')[0];

                        // Example: "[dbo].[Customer]" gives schema "[dbo]" and table "[Customer]",
                        // and the brackets are trimmed below to dbo and Customer. A dot inside the
                        // table part stays in table, because only the schema and one dot are cut
                        // off.
                        var table = schema.Length < objectName.Length ? objectName.Substring(schema.Length + 1) : "[Unknown]";

                        // The built SchemaObjectName carries only the schema and base identifiers,
                        // which are all the matching loop reads.
                        datamodificationObjects.Add(new
                                                        {
                                                            Batch = batchData.b,
                                                            SchemaObject = new SchemaObjectName { Identifiers = {
                                                                _transactSqlStatementFactory.CreateIdentifier(schema.TrimStart(new[]{'['}).TrimEnd(new[]{']'}),
                                                                    QuoteType.SquareBracket),
                                                                _transactSqlStatementFactory.CreateIdentifier(table.TrimStart(new[] { '[' })
                                                                    .TrimEnd(new[] { ']' }), QuoteType.SquareBracket) } }
                                                        });
                    }
                }
            }

            foreach (var pendingChange in baselineChanges)
            {
                // Matching uses string Equals, so owner and name must agree exactly, case
                // included. The first pair in collection order wins, so INSERT pairs take
                // precedence over UPDATE, IDENTITY_INSERT and PRINT pairs.
                var matchedObject = datamodificationObjects.FirstOrDefault(
                    x => x.SchemaObject.SchemaIdentifier.Value.Equals(pendingChange.ObjectOwner) &&
                         x.SchemaObject.BaseIdentifier.Value.Equals(pendingChange.ObjectName));

                // A batch already replaced for an earlier change is no longer in the script. A
                // later change that maps to the same batch is therefore skipped, not wrapped
                // twice.
                if (matchedObject == null || !script.Batches.Contains(matchedObject.Batch)) continue;

                // The template receives the owner as argument 0 and the object name as argument 1.
                var condition = string.Format(Resources.SqlDataSyncBaselineCondition, pendingChange.ObjectOwner,
                    pendingChange.ObjectName);

                var ifSyntax = _transactSqlScriptParser.ParseScript(condition, sqlDsp);

                var ifbatch = ifSyntax.Batches.First();

                // The cast requires the template's first statement to be an IF; any other
                // statement type throws InvalidCastException here.
                var ifstatement = (IfStatement) ifbatch.Statements.First();

                var conditionalBlock = new StatementList();

                // The original statement objects are moved by reference into the new list, so they
                // end up under the IF's THEN block.
                foreach (var batchStatement in matchedObject.Batch.Statements)
                    conditionalBlock.Statements.Add(batchStatement);

                ifstatement.ThenStatement = new BeginEndBlockStatement {StatementList = conditionalBlock};

                // Inserting after the original and then removing it leaves the IF batch exactly
                // where the original batch was.
                script.Batches.Insert(script.Batches.IndexOf(matchedObject.Batch) + 1, ifbatch);
                script.Batches.Remove(matchedObject.Batch);
            }
        }
    }
}
