/*
 * Builds the XML for a migration header as a single Migration element holding the ID.
 * TransactionHandling is written only when the mode differs from the project default, because
 * readers fall back to that default when the attribute is missing. Condition and
 * InlineDependencies are never written here.
 */
using System.Xml;
using ZalriLio.Versioning.Engine.Api.VersioningProject;

namespace ZalriLio.Versioning.Engine.Core.Filesystem.Metadata
{
    internal sealed class MigrationMetadataGenerator : IMigrationMetadataGenerator
    {
        public XmlDocument GenerateMigrationMetadataFileContents(MigrationMetadata migrationMetadata, DatabaseProjectSettings settings)
        {
            var xmlDocument = new XmlDocument();
            var migrationElement = xmlDocument.CreateElement("Migration");
            migrationElement.SetAttribute("ID", migrationMetadata.Id.ToString());
            if (migrationMetadata.TransactionHandlingMode != settings.DefaultTransactionHandlingMode)
            {
                migrationElement.SetAttribute("TransactionHandling", migrationMetadata.TransactionHandlingMode.ToString());
            }
            xmlDocument.AppendChild(migrationElement);
            return xmlDocument;
        }
    }
}
