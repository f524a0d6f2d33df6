/*
 * Extracts migration metadata from header text by scanning it as an XML fragment for the first
 * Migration element and mapping that element's attributes to a MigrationMetadata.
 * ReadMigrationMetadata tolerates a missing or unparsable header and falls back to a default Guid
 * and the project's default mode. ReadFirstMigrationMetadataContainingValidId tries several
 * candidate strings in order and throws when none yields a non-default ID. Both paths share
 * FindMigrationXml and XmlToMigrationMetadata, and settings supplies the fallback transaction mode
 * throughout.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using log4net;
using ZalriLio.Versioning.Engine.Api.Exceptions;
using ZalriLio.Versioning.Engine.Api.VersioningProject;

namespace ZalriLio.Versioning.Engine.Core.Filesystem.Metadata
{
    internal sealed class MigrationMetadataReader : IMigrationMetadataReader
    {
        private readonly ILog _log = LogManager.GetLogger(typeof(MigrationMetadataReader));

        public MigrationMetadata ReadMigrationMetadata(string headerContent, DatabaseProjectSettings settings)
        {
            var migrationXml = FindMigrationXml(headerContent);

            if (migrationXml == null)
            {
                // new Guid() is the default Guid, the same value that
                // ReadFirstMigrationMetadataContainingValidId treats as having no ID.
                return new MigrationMetadata(new Guid(), settings.DefaultTransactionHandlingMode, null, false);
            }
            return XmlToMigrationMetadata(migrationXml, settings);
        }
        
        /// <summary>
        /// Parse Migration Metadata headers contained within each string in the provided IEnumerable, returning the first one encountered.
        /// Useful when multiple candidates may exist within a SQL Script.
        /// </summary>
        /// <param name="headerContents">Migration Metadata contents</param>
        /// <param name="settings">Project settings</param>
        /// <exception cref="MigrationMetadataNoValidIdException">Thrown when no valid Guids are detected within the Migration Metadata contents</exception>
        public MigrationMetadata ReadFirstMigrationMetadataContainingValidId(IEnumerable<string> headerContents, DatabaseProjectSettings settings)
        {
            // The list is materialised because the sequence is enumerated twice: once by the
            // search and again by string.Join in the error message.
            var headerContentsList = headerContents.ToList();

            // The LINQ chain is lazy, so it stops at the first match. With candidates "<Migration
            // />" and a Migration tag carrying a parseable Guid, the first maps to the default ID
            // and is skipped, the second is returned, and any later candidates are never parsed.
            // An invalid TransactionHandling in an earlier candidate throws and ends the search.
            var migrationMetadataCandidate = headerContentsList
                .Select(FindMigrationXml)
                .Where(migrationXml => migrationXml != null)
                .Select(xml => XmlToMigrationMetadata(xml, settings))
                .FirstOrDefault(metadata => metadata.Id != default(Guid));

            // FirstOrDefault returns null when no candidate had an ID, including when the input is
            // empty.
            if (migrationMetadataCandidate != null)
            {
                return migrationMetadataCandidate;
            }

            // Each candidate appears on its own tab-indented line, so the message shows exactly
            // what was examined.
            throw new MigrationMetadataNoValidIdException(
                "Cannot find valid Migration Metadata (<Migration /> tag):" +
                $"{Environment.NewLine}\t{string.Join(Environment.NewLine + "\t", headerContentsList)}." +
                " Please either restore this information from source control or open the file and" +
                " click 'Insert migration metadata'.");
        }

        /// <summary>
        /// Returns the mode named by the attribute, or the project default when the attribute is
        /// absent or empty or the element is null.
        /// </summary>
        private static TransactionHandlingMode GetTransactionHandlingMode(XmlElement documentElement, DatabaseProjectSettings settings)
        {
            var transactionHandlingModeString = documentElement?.GetAttribute("TransactionHandling");

            // Enum.IsDefined with a string requires an exact, case-sensitive member name, so
            // values such as "auto" or a numeric "1" are rejected here even though Enum.TryParse
            // would accept "1".
            if (!string.IsNullOrEmpty(transactionHandlingModeString) &&
                 !Enum.IsDefined(typeof(TransactionHandlingMode), transactionHandlingModeString))
            {
                throw new VersioningEngineException($"Invalid TransactionHandling '{transactionHandlingModeString}' specified'. " +
                    $"Valid modes are {TransactionHandlingMode.Auto} and {TransactionHandlingMode.Custom}.");
            }

            // By this point the string is null, empty or a defined name, so a failed parse only
            // means no mode was given.
            if (!Enum.TryParse(transactionHandlingModeString, out TransactionHandlingMode mode))
            {
                return settings.DefaultTransactionHandlingMode;
            }

            return mode;
        }

        private MigrationMetadata XmlToMigrationMetadata(XmlDocument xml, DatabaseProjectSettings settings)
        {
            _log.Debug($"Migration metadata header found: {xml.OuterXml}");
            var documentElement = xml.DocumentElement;
            // GetAttribute returns an empty string for a missing attribute, and the
            // null-conditional covers a missing DocumentElement.
            var conditionString = documentElement?.GetAttribute("Condition");
            var transactionHandlingMode = GetTransactionHandlingMode(documentElement, settings);
            var inlineDependenciesString = documentElement?.GetAttribute("InlineDependencies");
            // "True" in any casing enables inline dependencies; any other value or no attribute
            // leaves them off.
            var inlineDependencies = "True".Equals(inlineDependenciesString, StringComparison.InvariantCultureIgnoreCase);
            var idString = documentElement?.GetAttribute("ID");

            // The parse result is ignored on purpose: a missing or malformed ID leaves the default
            // Guid, which ReadFirstMigrationMetadataContainingValidId then skips.
            Guid.TryParse(idString, out var id);

            // An empty Condition is normalised to null, matching the null that writers pass.
            return new MigrationMetadata(id, transactionHandlingMode, string.IsNullOrEmpty(conditionString) ? null : conditionString, inlineDependencies);
        }

        /// <summary>
        /// Returns the first Migration element as its own XmlDocument, or null when the text has
        /// none or the reader throws before one is reached.
        /// </summary>
        private XmlDocument FindMigrationXml(string rawText)
        {
            var nameTable = new NameTable();
            var namespaceManager = new XmlNamespaceManager(nameTable);
            var xmlContext = new XmlParserContext(null, namespaceManager, null, XmlSpace.None);
            var xmlReaderSettings = new XmlReaderSettings
            {
                // The document contains more than one root element - so we cannot load the document directly.
                // Instead we ignore this rule and extract the first element called Migration.
                ConformanceLevel = ConformanceLevel.Fragment
            };
            using (var textReader = new StringReader(rawText))
            {
                using (var xmlReader = XmlReader.Create(textReader, xmlReaderSettings, xmlContext))
                {
                    try
                    {
                        // Nodes before the first Migration start element, including comment text
                        // and other elements, are passed over.
                        while (xmlReader.Read())
                        {
                            if (!xmlReader.IsStartElement() || xmlReader.Name != "Migration")
                            {
                                continue;
                            }
                            // ReadOuterXml takes the element with all of its content, and LoadXml
                            // reparses it as a standalone document whose root is Migration.
                            var metadataOuterText = xmlReader.ReadOuterXml();
                            var xml = new XmlDocument();
                            xml.LoadXml(metadataOuterText);
                            return xml;
                        }
                    }
                    catch (XmlException exception) // may occur reading fragment of document above, when other side conditions are met.
                    {
                        _log.Debug($"Encountered invalid Migration Xml fragment in text '{rawText}': {exception.Message}");
                    }
                }
            }
            return null; // no xml detected in text
        }
    }
}
