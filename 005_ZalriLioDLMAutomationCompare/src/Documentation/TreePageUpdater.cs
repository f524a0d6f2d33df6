/*
 * Rewrites the JavaScript tree data in the documentation's tree page so its nodes show the given
 * server and database names. UpdateTreeView loads the page, takes the one script whose text
 * mentions zNodes and parses the array assigned to it as JSON. It renames nodes at fixed
 * positions, then writes the array back as a fresh script and saves the page.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using HtmlAgilityPack;
using Newtonsoft.Json;
using ZalriLio.DLMAutomation.Shared;

namespace ZalriLio.DLMAutomation.Compare.Documentation
{
    internal class TreePageUpdater : ITreePageUpdater
    {
        readonly IHtmlLoader _htmlLoader;

        public TreePageUpdater(IHtmlLoader htmlLoader)
        {
            Guard.ArgumentNotNull(htmlLoader, "htmlLoader");

            _htmlLoader = htmlLoader;
        }

        public void UpdateTreeView(string fileName, string documentedServerName, string documentedDatabaseName)
        {
            var doc = _htmlLoader.LoadHtml(fileName);
            // Single throws when no script, or more than one, contains zNodes.
            var scriptNode = doc.DocumentNode.SelectNodes("//script").Single(n => n.InnerText.Contains("zNodes"));
            var objects = GetTreeNodes(scriptNode);
            UpdateTreeNodes(documentedServerName, documentedDatabaseName, objects);
            ((dynamic)objects[0]).name = documentedDatabaseName;
            scriptNode.InnerHtml = GetTreeNodesJavascriptCreationScript(objects);

            _htmlLoader.SaveHtml(doc, fileName);
        }

        static string GetTreeNodesJavascriptCreationScript(object[] objects)
        {
            var stringBuilder = new StringBuilder();
            stringBuilder.Append("var zNodes = ");

            using (var jsonTextWriter = GetJsonTextWriter(stringBuilder))
            {
                var serializer = new JsonSerializer();
                serializer.Serialize(jsonTextWriter, objects);
            }

            stringBuilder.Append(";");
            return stringBuilder.ToString();
        }

        static JsonTextWriter GetJsonTextWriter(StringBuilder sb)
        {
            // The output follows script syntax rather than strict JSON: unquoted property names,
            // single-quoted strings and escaped non-ASCII characters, all on one line.
            var jsonTextWriter = new JsonTextWriter(new StringWriter(sb))
            {
                Formatting = Formatting.None,
                QuoteName = false,
                StringEscapeHandling = StringEscapeHandling.EscapeNonAscii,
                QuoteChar = '\''
            };
            return jsonTextWriter;
        }

        static void UpdateTreeNodes(string documentedServerName, string documentedDatabaseName, object[] objects)
        {
            ((dynamic)objects[1]).name = documentedServerName;
            ((dynamic)objects[3]).name = documentedDatabaseName;
        }

        static object[] GetTreeNodes(HtmlNode scriptNode)
        {
            // Example: "var zNodes =[{...}];" becomes "[{...}];", and the Substring below drops
            // the last character, the semicolon, leaving "[{...}]"; backslashes are then doubled
            // before parsing.
            var javaScriptObjectArray = scriptNode.InnerText.Replace("var zNodes =", "");
            javaScriptObjectArray = javaScriptObjectArray.Substring(0, javaScriptObjectArray.Length - 1)
                .Replace("\\", "\\\\");
            return JsonConvert.DeserializeObject<object[]>(javaScriptObjectArray);
        }
    }
}
