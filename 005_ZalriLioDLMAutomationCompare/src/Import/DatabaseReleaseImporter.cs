/*
 * Reads a database release back from a folder laid out by the exporter and rebuilds a
 * DatabaseRelease from it. The metadata XML is loaded and its schema version checked first, and
 * only a version equal to ReleaseArtifactLayout.SchemaVersion goes on to full import. The source
 * and target states, update script, change report, warnings, optional filter, options and three
 * flags are then read in turn. Every problem found, such as a missing file or element, an
 * unparsable value or bad XML, becomes a TerminatingException through CreateTerminatingError,
 * carrying the caller's description of the path. The first problem stops the import.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using ZalriLio.DLMAutomation.Compare.Domain;
using ZalriLio.DLMAutomation.Compare.Domain.ReleaseArtifacts;
using ZalriLio.DLMAutomation.Compare.Domain.Projects;
using ZalriLio.DLMAutomation.Compare.SchemaSources;
using ZalriLio.DLMAutomation.Shared.Domain;
using ZalriLio.DLMAutomation.Shared.Errors;
using ZalriLio.DLMAutomation.Shared.Extensions;
using ZalriLio.DLMAutomation.Shared.Logging;
using ZalriLio.Shared.OSAbstractions.File;

namespace ZalriLio.DLMAutomation.Compare.Import
{
    internal class DatabaseReleaseImporter : IDatabaseReleaseImporter
    {
        private readonly ILog _log;
        private readonly IFileSystem _fileSystem;

        public DatabaseReleaseImporter(IFileSystem fileSystem, ILog log)
        {
            _fileSystem = fileSystem;
            _log = log;
        }

        /// <summary>
        /// originalPathDescription is used only for error and log text; every file is read relative
        /// to path.
        /// </summary>
        public DatabaseRelease ImportFromFolder(string path, string originalPathDescription)
        {
            var xmlMetaDataDocument = GetMetaDataXml(path, originalPathDescription);
            string schemaVersionAttribute;
            var version = GetSchemaVersion(originalPathDescription, xmlMetaDataDocument, out schemaVersionAttribute);
            // GetSchemaVersion has already rejected newer versions, so past this check only an
            // exactly equal version reaches the import. For example, a supported version of 2.1
            // with a file saying 2.0 lands here.
            if (version < ReleaseArtifactLayout.SchemaVersion)
            {
                throw CreateTerminatingError(null, ImportErrorMessages.GetNoUpgradePathExistsErrorMessage(schemaVersionAttribute, "2.1"), originalPathDescription);
            }

            return ImportDlmDatabaseRelease(path, originalPathDescription, xmlMetaDataDocument);
        }

        /// <summary>
        /// Source is read before target, but the DatabaseRelease constructor takes target first, so
        /// the argument order below differs from the read order.
        /// </summary>
        private DatabaseRelease ImportDlmDatabaseRelease(string path, string originalPathDescription, XDocument metaDataXml)
        {
            // The "ns" prefix is bound to the metadata namespace so the XPath queries match
            // namespaced elements; an unprefixed XPath name would match only elements with no
            // namespace.
            var xmlnsManager = new XmlNamespaceManager(new NameTable());
            xmlnsManager.AddNamespace("ns", "schemas.zalrilio.com/delivery/databaserelease/v2.1");

            var statesFolder = Path.Combine(path, "States");
            var sourceFolder = ImportScriptsFolder("sourceState", metaDataXml, xmlnsManager, Path.Combine(statesFolder, "Source"), originalPathDescription);
            var targetFolder = ImportScriptsFolder("targetState", metaDataXml, xmlnsManager, Path.Combine(statesFolder, "Target"), originalPathDescription);

            var updateSql = ReadTextFile(Path.Combine(path, "Update.sql"), originalPathDescription);

            var reportsFolder = Path.Combine(path, "Reports");
            var changesHtml = ReadTextFile(Path.Combine(reportsFolder, "Changes.html"), originalPathDescription);
            var warnings = ImportWarnings(reportsFolder, originalPathDescription);

            // Unlike the other parts, a missing filter file is not an error and yields null.
            var filter = ImportFilter(path, originalPathDescription, $"filter in {originalPathDescription}");

            var options = ImportOptions(metaDataXml, originalPathDescription, xmlnsManager);
            var includeStaticDataInChecks = ImportFlag(metaDataXml, originalPathDescription, "includeStaticDataInChecks", xmlnsManager);
            var ignoredAdditional = ImportFlag(metaDataXml, originalPathDescription, "ignoreAdditional", xmlnsManager);
            var ignoreParserErrors = ImportFlag(metaDataXml, originalPathDescription, "ignoreParserErrors", xmlnsManager);

            return new DatabaseRelease(targetFolder, sourceFolder, updateSql, changesHtml, warnings, filter, options,
                includeStaticDataInChecks, ignoredAdditional, ignoreParserErrors);
        }

        private XDocument GetMetaDataXml(string path, string originalPathDescription)
        {
            var metaDataPath = Path.Combine(path, "ZalriLioUpdateMetadata.xml");
            // Checking existence first gives the specific "not a database release" message instead
            // of the generic file-not-found message from ReadTextFile.
            if (!_fileSystem.FileExists(metaDataPath))
            {
                throw CreateTerminatingError(null, ImportErrorMessages.ImportErrorNotAnUpdate, originalPathDescription);
            }

            var metaDataXml = ReadTextFile(metaDataPath, originalPathDescription);
            try
            {
                return XDocument.Parse(metaDataXml);
            }
            catch (XmlException e)
            {
                throw CreateTerminatingError(e, ImportErrorMessages.GetInvalidXmlErrorMessage("ZalriLioUpdateMetadata.xml"), originalPathDescription);
            }
        }

        private Version GetSchemaVersion(string originalPathDescription, XDocument metaDataXml, out string schemaVersionAttribute)
        {
            // A missing schemaVersion attribute on the root raises a missing-attribute error
            // before any parsing is tried.
            schemaVersionAttribute = ExtractAttributeFromElement(metaDataXml.Root, "schemaVersion", "ZalriLioUpdateMetadata.xml", originalPathDescription);
            Version version;
            // Version.TryParse needs at least major and minor parts, so "2" or "v2.1" is reported
            // as an unrecognizable format.
            if (!Version.TryParse(schemaVersionAttribute, out version))
            {
                throw CreateTerminatingError(null, ImportErrorMessages.GetUnrecognizableFormatErrorMessage(schemaVersionAttribute), originalPathDescription);
            }
            // Newer versions are rejected here as a downgrade; older ones are left for
            // ImportFromFolder to reject as having no upgrade path.
            if (version > ReleaseArtifactLayout.SchemaVersion)
            {
                throw CreateTerminatingError(
                    null,
                    ImportErrorMessages.GetForwardIncompatabilityErrorMessage(schemaVersionAttribute,
                        "2.1"), originalPathDescription);
            }
            return version;
        }

        /// <summary>
        /// Reads one state: its description, its timestamp and the files on disk in
        /// scriptsFolderPath. The metadata element must sit directly under a databaseRelease root
        /// in the release namespace.
        /// </summary>
        private ScriptsFolder ImportScriptsFolder(string scriptsFolderElementName, XDocument metaDataXml, IXmlNamespaceResolver resolver, string scriptsFolderPath, string originalPathDescription)
        {
            var folderElement = metaDataXml.XPathSelectElement($"/ns:databaseRelease/ns:{scriptsFolderElementName}", resolver);
            if (folderElement == null)
            {
                throw CreateTerminatingError(null, ImportErrorMessages.GetMissingElementErrorMessage(GetFullLocalNameForElement(metaDataXml.Root, scriptsFolderElementName), "ZalriLioUpdateMetadata.xml"), originalPathDescription);
            }

            var description = ExtractSchemaSourceDescriptionFromElement(folderElement, resolver, originalPathDescription);

            var timestampAttribute = ExtractAttributeFromElement(folderElement, "timestamp", "ZalriLioUpdateMetadata.xml", originalPathDescription);
            DateTimeOffset timestamp;
            // The null provider means the current culture is used for any parts the round-trip
            // format does not fix; RoundtripKind keeps the offset written by the exporter.
            if (!DateTimeOffset.TryParse(timestampAttribute, null, DateTimeStyles.RoundtripKind, out timestamp))
            {
                throw CreateTerminatingError(null, ImportErrorMessages.GetInvalidTimestampErrorMessage(timestampAttribute, "timestamp", GetFullLocalNameForElement(folderElement), "ZalriLioUpdateMetadata.xml"), originalPathDescription);
            }

            // The files are read only after the metadata checks pass, so a malformed element fails
            // before any disk access under States.
            return new ScriptsFolder(_fileSystem.GetFilesFromDisk(scriptsFolderPath), description, timestamp);
        }

        private SchemaSourceDescription ExtractSchemaSourceDescriptionFromElement(XElement element, IXmlNamespaceResolver resolver, string originalPathDescription)
        {
            var descriptionElement = element.XPathSelectElement("./ns:description", resolver);
            if (descriptionElement == null)
            {
                throw CreateTerminatingError(null, ImportErrorMessages.GetMissingElementErrorMessage(GetFullLocalNameForElement(element, "description"), "ZalriLioUpdateMetadata.xml"), originalPathDescription);
            }

            var typeAttribute = ExtractAttributeFromElement(descriptionElement, "type", "ZalriLioUpdateMetadata.xml", originalPathDescription);
            SchemaSourceType descriptionType;
            // This Enum.TryParse overload is case-sensitive, so "database" fails. It also accepts
            // numeric text, so "99" parses to an undefined value and falls through to the default
            // case below.
            if (!Enum.TryParse(typeAttribute, out descriptionType))
            {
                throw CreateTerminatingError(null, ImportErrorMessages.GetUnrecognisedDescriptionTypeErrorMessage(typeAttribute, "type", GetFullLocalNameForElement(descriptionElement), "ZalriLioUpdateMetadata.xml"), originalPathDescription);
            }

            // Each type requires exactly the attributes its factory takes; any attribute not read
            // here is ignored even if present.
            switch (descriptionType)
            {
                case SchemaSourceType.Database:
                    var serverAttribute = ExtractAttributeFromElement(descriptionElement, "server", "ZalriLioUpdateMetadata.xml", originalPathDescription);
                    var databaseAttribute = ExtractAttributeFromElement(descriptionElement, "database", "ZalriLioUpdateMetadata.xml", originalPathDescription);
                    return SchemaSourceDescription.ForDatabase(serverAttribute, databaseAttribute);
                case SchemaSourceType.PackageFile:
                    var packagePathAttribute = ExtractAttributeFromElement(descriptionElement, "path", "ZalriLioUpdateMetadata.xml", originalPathDescription);
                    return SchemaSourceDescription.ForPackageFile(packagePathAttribute);
                case SchemaSourceType.ScriptsFolder:
                    var folderPathAttribute = ExtractAttributeFromElement(descriptionElement, "path", "ZalriLioUpdateMetadata.xml", originalPathDescription);
                    return SchemaSourceDescription.ForScriptsFolder(folderPathAttribute);
                case SchemaSourceType.Package:
                    return SchemaSourceDescription.ForDatabasePackage();
                default:
                    throw CreateTerminatingError(null, ImportErrorMessages.GetUnrecognisedDescriptionTypeErrorMessage(typeAttribute, "type", GetFullLocalNameForElement(descriptionElement), "ZalriLioUpdateMetadata.xml"), originalPathDescription);
            }
        }

        private string ExtractAttributeFromElement(XElement element, string attributeName, string fileName, string originalPathDescription)
        {
            // Attribute lookup is by local name with no namespace, which matches the unprefixed
            // attributes the exporter writes.
            var attribute = element.Attribute(attributeName);
            if (attribute == null)
            {
                throw CreateTerminatingError(null, ImportErrorMessages.GetMissingAttributeErrorMessage(attributeName, GetFullLocalNameForElement(element), fileName), originalPathDescription);
            }

            return attribute.Value;
        }

        /// <summary>
        /// Only file-not-found, directory-not-found and access-denied errors are turned into
        /// terminating errors; any other exception from the file system passes through unchanged.
        /// </summary>
        private string ReadTextFile(string path, string originalPathDescription)
        {
            string text;
            var fileName = Path.GetFileName(path);
            try
            {
                text = _fileSystem.ReadAllText(path, Encoding.UTF8);
            }
            catch (FileNotFoundException e)
            {
                throw CreateTerminatingError(e, ImportErrorMessages.GetFileNotFoundErrorMessage(fileName), originalPathDescription);
            }
            catch (DirectoryNotFoundException e)
            {
                throw CreateTerminatingError(e, ImportErrorMessages.GetDirectoryNotFoundErrorMessage(fileName), originalPathDescription);
            }
            catch (UnauthorizedAccessException e)
            {
                throw CreateTerminatingError(e, ImportErrorMessages.GetFileAccessDeniedErrorMessage(fileName), originalPathDescription);
            }
            return text;
        }

        /// <summary>
        /// Warnings.xml is required: a missing or malformed file stops the import, while a valid
        /// file with no warning elements gives an empty list.
        /// </summary>
        private IEnumerable<Warning> ImportWarnings(string reportsFolder, string originalPathDescription)
        {
            var warnings = new List<Warning>();
            var xmlnsManager = new XmlNamespaceManager(new NameTable());
            xmlnsManager.AddNamespace("ns", "schemas.zalrilio.com/delivery/comparewarnings/v2.0");
            var warningsXml = ReadTextFile(Path.Combine(reportsFolder, "Warnings.xml"), originalPathDescription);
            XDocument warningDocument;
            try
            {
                warningDocument = XDocument.Parse(warningsXml);
            }
            catch (XmlException e)
            {
                throw CreateTerminatingError(e, ImportErrorMessages.GetInvalidXmlErrorMessage("Warnings.xml"), originalPathDescription);
            }

            // The descendant search finds warning elements at any depth in the warnings namespace;
            // elements in another namespace are skipped silently.
            var warningElements = warningDocument.XPathSelectElements("//ns:warning", xmlnsManager);

            foreach (var warningElement in warningElements)
            {
                var warningSeverityAttribute = ExtractAttributeFromElement(warningElement, "severity", "Warnings.xml", originalPathDescription);
                var severity = warningSeverityAttribute.ToWarningSeverity();
                // Value joins all descendant text, so nested markup inside a warning is flattened
                // into its details string.
                var details = warningElement.Value;
                warnings.Add(new Warning(severity, details));
            }

            return warnings;
        }

        private Filter ImportFilter(string path, string originalPathDescription, string filterDescription)
        {
            var filterFilePath = Path.Combine(path, "Filter.scpf");
            if (!_fileSystem.FileExists(filterFilePath))
            {
                _log.Verbose("No filter present in Database Release.");
                return null;
            }

            var validFilterData = ReadTextFile(filterFilePath, originalPathDescription);

            // The filter only has to be well-formed XML; its content is not checked further here.
            ValidateFilter(validFilterData, originalPathDescription);

            // The filter bytes are re-encoded from the decoded text as UTF-8, so they need not
            // match the file's original bytes byte for byte.
            var filter = new Filter(Encoding.UTF8.GetBytes(validFilterData), filterDescription);

            _log.Verbose($"Using {filterDescription}.");

            return filter;
        }

        private void ValidateFilter(string filterData, string originalPathDescription)
        {
            try
            {
                XDocument.Parse(filterData);
            }
            catch (XmlException e)
            {
                throw CreateTerminatingError(e, ImportErrorMessages.ImportErrorInvalidFilterFile, originalPathDescription);
            }
        }

        private Options ImportOptions(XDocument metaDataXml, string originalPathDescription, IXmlNamespaceResolver resolver)
        {
            // The descendant search takes the first options element anywhere in the document, not
            // only directly under the root.
            var optionsElement = metaDataXml.XPathSelectElement("//ns:options", resolver);

            if (optionsElement == null)
            {
                throw CreateTerminatingError(null, ImportErrorMessages.GetMissingElementErrorMessage(GetFullLocalNameForElement(metaDataXml.Root, "options"), "ZalriLioUpdateMetadata.xml"), originalPathDescription);
            }

            // Each comma-separated part is trimmed, so "A, B" gives "A" and "B"; empty text gives
            // a single empty string rather than no options.
            return new Options(optionsElement.Value.Split(',').Select(s => s.Trim()));
        }

        private bool ImportFlag(XDocument metaDataXml, string originalPathDescription, string flagName, IXmlNamespaceResolver resolver)
        {
            // Like options, each flag is found by descendant search, and the first match wins.
            var flagElement = metaDataXml.XPathSelectElement("//ns:" + flagName, resolver);
            if (flagElement == null)
            {
                throw CreateTerminatingError(null, ImportErrorMessages.GetMissingElementErrorMessage(GetFullLocalNameForElement(metaDataXml.Root, flagName), "ZalriLioUpdateMetadata.xml"), originalPathDescription);
            }

            bool outValue;
            // bool.TryParse ignores case, so "True" and "false" are accepted, but "1" or "yes"
            // raise an invalid-flag error.
            if (!bool.TryParse(flagElement.Value, out outValue))
            {
                throw CreateTerminatingError(null, ImportErrorMessages.GetInvalidFlagErrorMessage(flagElement.Value, GetFullLocalNameForElement(flagElement), "ZalriLioUpdateMetadata.xml"), originalPathDescription);
            }
            return outValue;
        }

        /// <summary>
        /// exception may be null when the error comes from a failed check rather than a caught
        /// exception.
        /// </summary>
        private TerminatingException CreateTerminatingError(Exception exception, string message, string originalPathDescription)
        {
            return TerminatingException.New(CoreErrors.ImportDlmDatabaseReleaseFailed, exception, originalPathDescription, originalPathDescription, message);
        }

        /// <summary>
        /// Builds a slash-separated path of local names from the root down, dropping namespaces.
        /// For example, a sourceState element under databaseRelease with missing "description"
        /// gives [description, sourceState, databaseRelease], which reverses to
        /// "databaseRelease/sourceState/description".
        /// </summary>
        private static string GetFullLocalNameForElement(XElement element, string missingSubElementName = null)
        {
            var nameElements = new List<string>();
            if (missingSubElementName != null)
            {
                nameElements.Add(missingSubElementName);
            }
            for (var current = element; current != null; current = current.Parent)
            {
                nameElements.Add(current.Name.LocalName);
            }
            nameElements.Reverse();
            return string.Join("/", nameElements);
        }
    }
}
