/*
 * Renders a stand-alone HTML page explaining why a deployment preview or drift report could not be
 * produced. The page is built from a template file in a ReportTemplates folder beside the
 * executing assembly, and the two public methods differ only in the title they pass.
 */
using System.IO;
using Antlr4.StringTemplate;
using ZalriLio.Versioning.Core.Reports.Properties;

namespace ZalriLio.Versioning.Core.Reports
{
    public static class EmptyDiffReportGenerator
    {
        private const string DeploymentReportTitle = "A deployment preview report could not be generated";
        private const string DriftReportTitle = "A drift preview report could not be generated";
        private const string DocsUrl = "https://www.vendor.example/RR/continuous-integration";

        public static string GenerateHtmlForEmptyDeploymentReport(string message)
        {
            return GenerateHtmlForEmptyReport(message, DeploymentReportTitle);
        }

        public static string GenerateHtmlForEmptyDriftReport(string message)
        {
            return GenerateHtmlForEmptyReport(message, DriftReportTitle);
        }

        private static string GenerateHtmlForEmptyReport(string message, string titleMessage)
        {
            // The template is read from disk on every call with '$' as both delimiters, so a
            // missing EmptyDiffReport.st makes File.ReadAllText throw.
            var template = new Template(File.ReadAllText(GetPathToEmptyDiffReportTemplate()), '$', '$');
            template.Add("titleMessage", titleMessage);
            template.Add("message", message);
            template.Add("docsUrl", DocsUrl);
            // The stylesheet comes from the assembly's resources and is passed in as template
            // content, not as a link to a file.
            template.Add("honeycombCss", Resources.HoneycombCss);
            return template.Render();
        }

        private static string GetPathToEmptyDiffReportTemplate()
        {
            return Path.Combine(GetAssemblyLocation(), "ReportTemplates", "EmptyDiffReport.st");
        }

        private static string GetAssemblyLocation()
        {
            return Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
        }
    }
}
