/*
 * Writes a database release into a folder as a fixed set of files. These are a metadata XML
 * document, the update script, the target and source schema files under States, and an HTML change
 * report and a warnings XML document under Reports. A filter file is added only when the release
 * has one. The metadata and warnings documents are built in memory by the two XML helpers, then
 * serialized and written as UTF-8 text. Folder names, file names, namespaces and element names
 * must match what the importer reads, because it finds every part by those same names.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Linq;
using ZalriLio.DLMAutomation.Compare.Domain;
using ZalriLio.DLMAutomation.Compare.Domain.ReleaseArtifacts;
using ZalriLio.DLMAutomation.Shared.Extensions;
using ZalriLio.Shared.OSAbstractions.File;

namespace ZalriLio.DLMAutomation.Compare.Import
{
    public class DatabaseReleaseExporter
    {
        private readonly IFileSystem _fileSystem;

        public DatabaseReleaseExporter(IFileSystem fileSystem)
        {
            _fileSystem = fileSystem;
        }

        /// <summary>
        /// Parts are written in a fixed order with no catch, so an exception from any write stops
        /// the export and leaves the files already written in place.
        /// </summary>
        public void ExportDatabaseRelease(string outputFolder, DatabaseRelease databaseRelease)
        {
            _fileSystem.CreateDirectory(outputFolder);

            var metaDataFilePath = Path.Combine(outputFolder, "ZalriLioUpdateMetadata.xml");
            // The importer treats a folder without this metadata file as not being a database
            // release at all, so this write is what makes the folder importable.
            var metaDataXml = CreateMetaDataXml(databaseRelease).ToStringWithDeclaration(SaveOptions.OmitDuplicateNamespaces);
            _fileSystem.WriteAllText(metaDataFilePath, metaDataXml, Encoding.UTF8);

            var updateSqlFilePath = Path.Combine(outputFolder, "Update.sql");
            _fileSystem.WriteAllText(updateSqlFilePath, databaseRelease.UpdateSql, Encoding.UTF8);

            var statesFolder = Path.Combine(outputFolder, "States");
            _fileSystem.CreateDirectory(statesFolder);
            var targetFolder = Path.Combine(statesFolder, "Target");
            _fileSystem.CreateDirectory(targetFolder);
            // Target and source files go into separate folders; the importer reads them back from
            // States/Target and States/Source and pairs them with the targetState and sourceState
            // metadata elements.
            _fileSystem.WriteFilesToDisk(targetFolder, databaseRelease.Target.Files);
            var sourceFolder = Path.Combine(statesFolder, "Source");
            _fileSystem.CreateDirectory(sourceFolder);
            _fileSystem.WriteFilesToDisk(sourceFolder, databaseRelease.Source.Files);

            var reportsFolder = Path.Combine(outputFolder, "Reports");
            _fileSystem.CreateDirectory(reportsFolder);
            var changesHtmlFilePath = Path.Combine(reportsFolder, "Changes.html");
            _fileSystem.WriteAllText(changesHtmlFilePath, databaseRelease.ReportHtml, Encoding.UTF8);

            var warningsFilePath = Path.Combine(reportsFolder, "Warnings.xml");
            var warningsXml = CreateWarningsXml(databaseRelease.Warnings).ToStringWithDeclaration(SaveOptions.OmitDuplicateNamespaces);
            _fileSystem.WriteAllText(warningsFilePath, warningsXml, Encoding.UTF8);

            // A null filter writes no Filter.scpf, and on import a missing filter file yields a
            // null filter, so the absence carries through a round trip.
            if (databaseRelease.Filter != null)
            {
                var filterFilePath = Path.Combine(outputFolder, "Filter.scpf");
                _fileSystem.WriteAllBytes(filterFilePath, databaseRelease.Filter.Value);
            }
        }

        /// <summary>
        /// Each warning becomes one warning element with its severity as an attribute and its
        /// details as element text; an empty sequence gives a root element with no children, which
        /// imports back as an empty list.
        /// </summary>
        private XDocument CreateWarningsXml(IEnumerable<Shared.Domain.Warning> warnings)
        {
            var xmlns = XNamespace.Get("schemas.zalrilio.com/delivery/comparewarnings/v2.0");
            var warningsElement = new XElement(xmlns + "warnings",
                new XAttribute("schemaVersion", "2.0"));

            foreach (var warning in warnings)
            {
                warningsElement.Add(new XElement(xmlns + "warning",
                    new XAttribute("severity", warning.Severity),
                    new XText(warning.Details)));
            }

            return new XDocument(new XDeclaration("1.0", "utf-8", "yes"), warningsElement);
        }

        private XDocument CreateMetaDataXml(DatabaseRelease databaseRelease)
        {
            var xmlns = XNamespace.Get("schemas.zalrilio.com/delivery/databaserelease/v2.1");
            // The "O" round-trip format keeps the offset and fractional seconds; the importer
            // parses the value back with DateTimeStyles.RoundtripKind.
            var target = new XElement(xmlns + "targetState",
                new XAttribute("timestamp", databaseRelease.Target.Timestamp.ToString("O")),
                GetSchemaSourceDescriptionElement(databaseRelease.Target.Description));

            var source = new XElement(xmlns + "sourceState",
                new XAttribute("timestamp", databaseRelease.Source.Timestamp.ToString("O")),
                GetSchemaSourceDescriptionElement(databaseRelease.Source.Description));

            // LINQ to XML writes the bool values as lowercase true and false, which bool.TryParse
            // accepts on import; the options text is read back by splitting on commas and trimming
            // each part.
            return new XDocument(new XDeclaration("1.0", "utf-8", "yes"),
                new XElement(xmlns + "databaseRelease",
                    new XAttribute("schemaVersion", "2.1"),
                    target,
                    source,
                    new XElement(xmlns + "options", databaseRelease.Options.ToString()),
                    new XElement(xmlns + "includeStaticDataInChecks", databaseRelease.StaticDataIncluded),
                    new XElement(xmlns + "ignoreAdditional", databaseRelease.IgnoreAdditional),
                    new XElement(xmlns + "ignoreParserErrors", databaseRelease.IgnoreParserErrors)));
        }

        /// <summary>
        /// Attributes whose values are null or empty are left off. On import the Database type
        /// needs both server and database, PackageFile and ScriptsFolder need path, and Package
        /// needs nothing beyond type.
        /// </summary>
        private XElement GetSchemaSourceDescriptionElement(SchemaSources.SchemaSourceDescription description)
        {
            var xmlns = XNamespace.Get("schemas.zalrilio.com/delivery/databaserelease/v2.1");
            var element = new XElement(xmlns + "description",
                new XAttribute("type", description.Type));
            if (!string.IsNullOrEmpty(description.Path))
            {
                element.Add(new XAttribute("path", description.Path));
            }
            if (!string.IsNullOrEmpty(description.Server))
            {
                element.Add(new XAttribute("server", description.Server));
            }
            if (!string.IsNullOrEmpty(description.Database))
            {
                element.Add(new XAttribute("database", description.Database));
            }
            return element;
        }
    }
}
