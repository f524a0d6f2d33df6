/*
 * Produces the text of a new migration script: a metadata header with a fresh Guid ID, built by
 * the injected SQL-aware generator, optionally followed by the migration body. Both public methods
 * go through GenerateMigrationHeader, so every script written this way gets its own new ID.
 */
using System;
using System.IO;
using ZalriLio.Versioning.Engine.Api.VersioningProject;
using ZalriLio.Versioning.Engine.Core.Filesystem.Metadata;

namespace ZalriLio.Versioning.Engine.Core.Filesystem.Creation
{
    internal sealed class MigrationScriptWriter : IMigrationScriptWriter
    {
        private readonly ISqlAwareMigrationMetadataGenerator _migrationMetadataGenerator;

        public MigrationScriptWriter(ISqlAwareMigrationMetadataGenerator migrationMetadataGenerator)
        {
            _migrationMetadataGenerator = migrationMetadataGenerator;
        }

        public void WriteEmptyScript(TextWriter textWriter, DatabaseProjectSettings settings)
        {
            // An empty script uses the project's default mode, so the generated XML carries no
            // TransactionHandling attribute, only the ID.
            var migrationHeader = GenerateMigrationHeader(settings.DefaultTransactionHandlingMode, settings);
            textWriter.Write(migrationHeader);
        }

        public void WriteScript(TextWriter textWriter, TransactionHandlingMode transactionHandlingMode, string migrationContents, DatabaseProjectSettings settings)
        {
            var migrationHeader = GenerateMigrationHeader(transactionHandlingMode, settings);
            textWriter.Write(migrationHeader);
            // Puts the body on a new line after the header text instead of running it straight
            // onto the header's last line.
            textWriter.WriteLine();
            textWriter.Write(migrationContents);
        }

        private string GenerateMigrationHeader(TransactionHandlingMode transactionHandlingMode, DatabaseProjectSettings settings)
        {
            // Condition is null and InlineDependencies is false, so neither attribute is written
            // into the header; each call yields a different ID.
            var metadata = new MigrationMetadata(Guid.NewGuid(), transactionHandlingMode, null, false);
            return _migrationMetadataGenerator.GenerateMigrationHeader(metadata, settings);
        }
    }
}
