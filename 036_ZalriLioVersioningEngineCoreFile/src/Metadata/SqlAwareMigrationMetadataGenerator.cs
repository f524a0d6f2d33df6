/*
 * Composes the two metadata steps into one header string. The metadata generator builds the
 * Migration XML document, and its OuterXml is passed to the script header wrapper. The result is
 * text ready to sit at the top of a SQL script; for example, ID-only metadata becomes a commented
 * Migration element followed by a GO line.
 */
using ZalriLio.Versioning.Engine.Api.VersioningProject;

namespace ZalriLio.Versioning.Engine.Core.Filesystem.Metadata
{
    internal sealed class SqlAwareMigrationMetadataGenerator : ISqlAwareMigrationMetadataGenerator
    {
        private readonly IMigrationMetadataGenerator _migrationMetadataGenerator;
        private readonly IMigrationMetadataScriptHeaderWrapper _migrationMetadataScriptHeaderWrapper;

        public SqlAwareMigrationMetadataGenerator(IMigrationMetadataGenerator migrationMetadataGenerator, IMigrationMetadataScriptHeaderWrapper migrationMetadataScriptHeaderWrapper)
        {
            _migrationMetadataGenerator = migrationMetadataGenerator;
            _migrationMetadataScriptHeaderWrapper = migrationMetadataScriptHeaderWrapper;
        }

        public string GenerateMigrationHeader(MigrationMetadata migrationMetadata, DatabaseProjectSettings settings)
        {
            var xmlDocument = _migrationMetadataGenerator.GenerateMigrationMetadataFileContents(migrationMetadata, settings);
            // OuterXml serialises the whole document with no added indentation, so the element
            // stays on the single comment line.
            return _migrationMetadataScriptHeaderWrapper.WrapMetadataForInsertionIntoSqlScript(xmlDocument.OuterXml);
        }
    }
}
