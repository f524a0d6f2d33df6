/*
 * Carries a migration's immutable metadata: its Guid id, transaction handling mode, an optional
 * condition string and an inline-dependencies flag.
 */
using System;

namespace ZalriLio.Versioning.Engine.Api.VersioningProject
{
    public sealed class MigrationMetadata
    {
        /// <summary>
        /// When omitted, Condition defaults to null and InlineDependencies to false. No argument is
        /// validated.
        /// </summary>
        public MigrationMetadata(Guid id, TransactionHandlingMode transactionHandlingMode, string condition = null, bool inlineDependencies = false)
        {
            Id = id;
            TransactionHandlingMode = transactionHandlingMode;
            Condition = condition;
            InlineDependencies = inlineDependencies;
        }

#pragma warning disable CA1720
        public Guid Id { get; }
#pragma warning restore CA1720

        public TransactionHandlingMode TransactionHandlingMode { get; }

        public String Condition { get; }

        public Boolean InlineDependencies { get; }
    }
}
