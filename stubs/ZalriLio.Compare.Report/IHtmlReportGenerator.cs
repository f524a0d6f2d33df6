// Stands in for the comparison report library's report generator interface (outside library),
// which DefaultHtmlReportGenerator implements and the release generator takes.
using System;
using System.IO;
using System.Xml.Linq;

namespace ZalriLio.Compare.Report
{
    public interface IHtmlReportGenerator
    {
        string GenerateReport(XDocument comparisonXml, StaticDataInfo staticData, SqlDeployment deployment,
            DateTimeOffset creationTime, bool includeIdenticals, string productName, Stream headerImage);
    }
}
