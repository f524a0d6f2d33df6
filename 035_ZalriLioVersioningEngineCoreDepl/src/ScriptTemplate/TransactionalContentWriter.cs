using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Antlr4.StringTemplate;
using ZalriLio.Versioning.Engine.Api.VersioningProject;

namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.ScriptTemplate
{
    /// <summary>
    /// One batch of script text, rendered only when the supplier is called, together with the
    /// transaction mode that decides where it falls.
    /// </summary>
    public sealed class TransactionalContent
    {
        internal Func<string> ContentSupplier { get; }
        internal TransactionHandlingMode Mode { get; }

        public TransactionalContent(Func<string> contentSupplier, TransactionHandlingMode mode)
        {
            ContentSupplier = contentSupplier;
            Mode = mode;
        }
    }

    internal sealed class TransactionalContentWriter : ITransactionalContentWriter
    {
        private readonly ITemplateLibrary _templateLibrary;

        public TransactionalContentWriter(ITemplateLibrary templateLibrary)
        {
            _templateLibrary = templateLibrary;
        }

        /// <summary>
        /// An Auto section opens a transaction that spans all later sections until a
        /// Custom section. The commit is written before that section, so the section
        /// itself runs outside the transaction. Modes that don't match the current state are
        /// written as plain batches. A transaction still open at the end is committed.
        /// </summary>
        public void WriteTransactionalBatches(TextWriter textWriter, TemplateGroup templateGroup, IEnumerable<TransactionalContent> contentSections)
        {
            // Templates are rendered once up front and the same text is reused between every
            // batch.
            var resetExecutionContext = _templateLibrary.GetTemplate(templateGroup, "ResetExecutionContextBatch").Render();
            var transactionBegin = _templateLibrary.GetTemplate(templateGroup, "TransactionBegin").Render();
            var transactionCommit = _templateLibrary.GetTemplate(templateGroup, "TransactionCommit").Render();

            var inTransaction = false;

            foreach (var contentSection in contentSections)
            {
                if (!inTransaction && contentSection.Mode == TransactionHandlingMode.Auto)
                {
                    textWriter.Write(resetExecutionContext);
                    textWriter.Write(transactionBegin);
                    textWriter.Write(contentSection.ContentSupplier());
                    inTransaction = true;
                }
                else if (inTransaction && contentSection.Mode == TransactionHandlingMode.Custom)
                {
                    textWriter.Write(transactionCommit);
                    textWriter.Write(resetExecutionContext);
                    textWriter.Write(contentSection.ContentSupplier());
                    inTransaction = false;
                }
                else
                {
                    textWriter.Write(resetExecutionContext);
                    textWriter.Write(contentSection.ContentSupplier());
                }
            }

            // Close any unended transactions
            if (inTransaction)
            {
                textWriter.Write(transactionCommit);
            }
        }

        /// <summary>
        /// Each Auto section gets its own begin and commit around it. Other sections
        /// run without a transaction. The reset batch goes before the first section and between
        /// sections, but never after the last one.
        /// </summary>
        public void WriteBatchesInSeparateTransactions(TextWriter textWriter, TemplateGroup templateGroup, IReadOnlyCollection<TransactionalContent> contentSections)
        {
            var resetExecutionContext = _templateLibrary.GetTemplate(templateGroup, "ResetExecutionContextBatch").Render();
            var transactionBegin = _templateLibrary.GetTemplate(templateGroup, "TransactionBegin").Render();
            var transactionCommit = _templateLibrary.GetTemplate(templateGroup, "TransactionCommit").Render();

            // No need to reset execution context if there's nothing to write
            if (contentSections.Any())
            {
                textWriter.Write(resetExecutionContext);
            }

            var sectionCount = contentSections.Count;
            var currentSectionIndex = 0;
            foreach (var contentSection in contentSections)
            {
                if (contentSection.Mode == TransactionHandlingMode.Auto)
                {
                    textWriter.Write(transactionBegin);
                }

                textWriter.Write(contentSection.ContentSupplier());

                // For a transactional section the reset batch is written inside the transaction,
                // before its commit.
                if (++currentSectionIndex != sectionCount)
                {
                    textWriter.Write(resetExecutionContext);
                }

                if (contentSection.Mode == TransactionHandlingMode.Auto)
                {
                    textWriter.Write(transactionCommit);
                }
            }
        }
    }
}
