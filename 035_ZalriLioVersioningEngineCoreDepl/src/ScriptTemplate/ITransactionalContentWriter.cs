using System.Collections.Generic;
using System.IO;
using Antlr4.StringTemplate;

namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.ScriptTemplate
{
    /// <summary>
    /// An implementation provides support for writing out a set of <see cref="TransactionalContent">transactionalisable content</see>
    /// </summary>
    internal interface ITransactionalContentWriter
    {
        /// <summary>
        /// Writes the content sections as transactional batches.
        /// </summary>
        void WriteTransactionalBatches(TextWriter textWriter, TemplateGroup templateGroup, IEnumerable<TransactionalContent> contentSections);

        /// <summary>
        /// Gives each section its own transaction. It takes a read-only collection rather than a
        /// lazily enumerated sequence.
        /// </summary>
        void WriteBatchesInSeparateTransactions(TextWriter textWriter, TemplateGroup templateGroup, IReadOnlyCollection<TransactionalContent> contentSections);
    }
}
