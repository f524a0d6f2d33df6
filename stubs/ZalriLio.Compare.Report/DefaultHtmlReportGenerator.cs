// Stands in for the comparison report library's DefaultHtmlReportGenerator (outside library):
// renders a comparison report's objects, warnings, changed static data and script as one plain
// HTML page.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace ZalriLio.Compare.Report
{
    public class DefaultHtmlReportGenerator : IHtmlReportGenerator
    {
        public string FeedbackUrl { get; set; }

        public string HelpUrl { get; set; }

        public bool HideIdenticalsIfNone { get; set; }

        /// <summary>
        /// HTML shown as it is at the top of the page.
        /// </summary>
        public string LicensingMessage { get; set; }

        /// <summary>
        /// The comparison XML has a "differences" element of "difference" elements (objecttype,
        /// status, two "object" elements); identical objects are listed only when asked for.
        /// </summary>
        public string GenerateReport(XDocument comparisonXml, StaticDataInfo staticData, SqlDeployment deployment,
            DateTimeOffset creationTime, bool includeIdenticals, string productName, Stream headerImage)
        {
            var html = new StringBuilder();
            html.Append("<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>")
                .Append(Encode(productName)).Append(" change report</title></head><body>");
            if (headerImage != null)
            {
                using (var image = new MemoryStream())
                {
                    headerImage.CopyTo(image);
                    html.Append("<img alt=\"\" src=\"data:image/png;base64,").Append(Convert.ToBase64String(image.ToArray())).Append("\"/>");
                }
            }
            html.Append(LicensingMessage ?? string.Empty);
            html.Append("<h1>").Append(Encode(productName)).Append(" change report</h1><p>Created ")
                .Append(Encode(creationTime.ToString("yyyy-MM-dd HH:mm:ss zzz"))).Append("</p>");

            var differences = comparisonXml.Descendants("difference")
                .Where(d => includeIdenticals || !IsIdentical(d)).ToList();
            if (!(HideIdenticalsIfNone && differences.Count == 0))
            {
                html.Append("<h2>Objects</h2><table><tr><th>Type</th><th>Name</th><th>Status</th></tr>");
                foreach (var difference in differences)
                {
                    var name = difference.Elements("object").Select(o => o.Value).FirstOrDefault(v => v.Length != 0) ?? string.Empty;
                    html.Append("<tr><td>").Append(Encode((string)difference.Attribute("objecttype"))).Append("</td><td>")
                        .Append(Encode(name)).Append("</td><td>").Append(Encode((string)difference.Attribute("status"))).Append("</td></tr>");
                }
                html.Append("</table>");
            }

            if (deployment.Warnings.Count != 0)
            {
                html.Append("<h2>Warnings</h2><ul>");
                foreach (var warning in deployment.Warnings)
                {
                    html.Append("<li>").Append(Encode(warning.Severity)).Append(": ").Append(Encode(warning.Details)).Append("</li>");
                }
                html.Append("</ul>");
            }

            if (staticData.ModifiedTableNames.Count != 0)
            {
                html.Append("<h2>Static data</h2><ul>");
                foreach (var table in staticData.ModifiedTableNames)
                {
                    html.Append("<li>").Append(Encode(table)).Append("</li>");
                }
                html.Append("</ul>");
            }

            html.Append("<h2>Script</h2><pre>").Append(Encode(deployment.Script)).Append("</pre>");
            if (!string.IsNullOrEmpty(HelpUrl))
                html.Append("<a href=\"").Append(Encode(HelpUrl)).Append("\">Help</a> ");
            if (!string.IsNullOrEmpty(FeedbackUrl))
                html.Append("<a href=\"").Append(Encode(FeedbackUrl)).Append("\">Feedback</a>");
            return html.Append("</body></html>").ToString();
        }

        private static bool IsIdentical(XElement difference)
        {
            var status = (string)difference.Attribute("status");
            return status == "identical" || status == "equal";
        }

        private static string Encode(string text)
        {
            return WebUtility.HtmlEncode(text ?? string.Empty);
        }
    }
}
