/*
 * Edits a NuGet package manifest (nuspec) in place: it can rewrite the release notes or add a
 * creation timestamp to the description. Each public method loads the file, finds one metadata
 * element in the nuspec namespace, changes its text and saves it back to the same path.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using ZalriLio.Versioning.Engine.Api.Exceptions;

namespace ZalriLio.Versioning.Core.Reports
{
    public static class NuSpecFileModifier
    {
        /// <summary>
        /// Placeholder text. Release notes that match it, ignoring case, count as absent and are
        /// replaced instead of kept.
        /// </summary>
        const string DefaultReleaseNotes = "This release contains the following changes...";

        /// <summary>
        /// Modifies the caller's StringBuilder. Real existing notes are inserted at its front,
        /// followed by "&lt;br/&gt;", before the builder becomes the element text.
        /// </summary>
        public static void AppendToReleaseNotes(FileInfo octopusNuSpecFile, StringBuilder content)
        {
            var doc = LoadXml(octopusNuSpecFile);
            var node = GetNode(doc, "releaseNotes");

            string originalReleaseNotes = node.InnerText;

            bool releaseNotesArePresent = !string.IsNullOrEmpty(originalReleaseNotes);

            if (releaseNotesArePresent && !originalReleaseNotes.Equals(DefaultReleaseNotes, StringComparison.OrdinalIgnoreCase))
            {
                content.Insert(0, originalReleaseNotes + "<br/>");
            }

            // InnerText replaces the element's children with a single text node. Any markup in
            // content, such as "<br/>", is stored as text and escaped when saved.
            node.InnerText = content.ToString();

            doc.Save(octopusNuSpecFile.FullName);
        }

        public static void AppendDateToDescription(FileInfo octopusNuSpecFile)
        {
            var doc = LoadXml(octopusNuSpecFile);
            var node = GetNode(doc, "description");

            string originalDescription = node.InnerText;
            // The time is UTC, formatted with the "f" pattern (long date, short time) in the
            // current culture. Each call appends another sentence, so calling it twice adds two
            // timestamps.
            string updatedDescription = originalDescription + " Created by ReadyRoll" +
                                        " on " + DateTime.UtcNow.ToString("f") + " (UTC).";
            node.InnerText = updatedDescription;

            doc.Save(octopusNuSpecFile.FullName);
        }

        private static XmlDocument LoadXml(FileInfo octopusNuSpecFile)
        {
            var doc = new XmlDocument();
            doc.Load(octopusNuSpecFile.FullName);
            return doc;
        }

        private static XmlNode GetNode(XmlDocument xmlDoc, string nodeName)
        {
            // Manifests declare a default namespace, so elements must be matched through a prefix.
            // Here the prefix "x" is bound to the 2010/07 nuspec schema namespace.
            var namespaceManager = new XmlNamespaceManager(xmlDoc.NameTable);

            namespaceManager.AddNamespace("x", "http://schemas.microsoft.com/packaging/2010/07/nuspec.xsd");

            // The path goes from the package element to metadata and then to the named child. A
            // file using a different nuspec namespace has no match and leads to the exception
            // below.
            var nodes = xmlDoc.SelectNodes("/x:package/x:metadata/x:" + nodeName, namespaceManager);

            if (nodes == null || nodes.Count == 0)
            {
                throw new VersioningEngineException(string.Format("Could not find {0} element within OctoPack NuSpec file.", nodeName));
            }

            // When several elements match, only the first one is returned and edited.
            return nodes.Item(0);
        }
    }
}
