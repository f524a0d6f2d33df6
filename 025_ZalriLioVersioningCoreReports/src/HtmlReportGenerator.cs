/*
 * Turns a set of database differences into an HTML change report, in one of two forms.
 * CreateHtmlReport passes an XML document to an external interactive report generator, together
 * with a licensing banner and the deployment script text. CreateSimpleHtmlReport runs the same XML
 * through an embedded XSLT stylesheet, using two temporary files. Both forms get their XML from
 * GenerateXml. That method writes both data sources and, for each selected non-identical
 * difference, the object pair and a side-by-side list of script lines. The source side is
 * Database1 of the differences, and the target side comes from the connection string properties.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Xsl;
using log4net;
using ZalriLio.Compare.Report;
using ZalriLio.Versioning.Core.Reports.Properties;
using ZalriLio.Versioning.Engine.Core.DatabaseInteraction.Connection;
using ReadyRoll.Comparison;
using ReadyRoll.Comparison.Facade;
using ZalriLio.Versioning.Core.PendingChanges;

namespace ZalriLio.Versioning.Core.Reports
{
    /// <summary>
    /// Stateless apart from the shared static logger, so one instance can serve any number of
    /// report requests.
    /// </summary>
    public class HtmlReportGenerator : IHtmlReportGenerator
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(HtmlReportGenerator));

        /// <summary>
        /// Builds the interactive report. Any failure is logged and then rethrown to the caller, so
        /// a failure never produces an empty report.
        /// </summary>
        public string CreateHtmlReport(IDatabaseDifferences obDatabaseDifferences, IComparisonOptions enOptions, ConnectionStringProperties connectionStringProperties, string scriptFileFullPath)
        {
            try
            {
                return GenerateReportInteractive(obDatabaseDifferences, enOptions, connectionStringProperties, scriptFileFullPath);
            }
            catch (Exception ex)
            {
                Log.Error("Unable to generate html report: ", ex);
                // A bare throw keeps the original stack trace of the exception that was logged.
                throw;
            }
        }

        /// <summary>
        /// Builds the XSLT-based report. Path.GetTempFileName creates both files empty on disk, one
        /// for the raw XML and one for the transform output.
        /// </summary>
        public string CreateSimpleHtmlReport(IDatabaseDifferences obDatabaseDifferences, IComparisonOptions enOptions, ConnectionStringProperties connectionStringProperties)
        {
            var tempFile = Path.GetTempFileName();
            var transformedTempFile = Path.GetTempFileName();

            try
            {
                return GenerateReportSimple(transformedTempFile,
                                    obDatabaseDifferences,
                                    enOptions,
                                    connectionStringProperties,
                                    tempFile);
            }
            catch (Exception ex)
            {
                Log.Error("Unable to generate html report: ", ex);
                throw;
            }
            finally
            {
                // Runs on success and on failure, so both temporary files are removed even when
                // generation throws.
                File.Delete(tempFile);
                File.Delete(transformedTempFile);
            }
        }

        /// <summary>
        /// A missing script file is not an error here. The report is generated with empty script
        /// text instead.
        /// </summary>
        private static string GenerateReportInteractive(IDatabaseDifferences obDatabaseDifferences, IComparisonOptions enOptions,
            ConnectionStringProperties connectionStringProperties, string scriptFile)
        {
            // HideIdenticalsIfNone is set on the generator, and the banner HTML from
            // GetLicensingMessage is placed in the report.
            var reportGenerator = new DefaultHtmlReportGenerator
            {
                FeedbackUrl = "https://www.vendor.example/RR/feedback/change-report",
                HelpUrl = "https://www.vendor.example/RR/change-report-help",
                HideIdenticalsIfNone = true,
                LicensingMessage = GetLicensingMessage()
            };

            var xmlDocument = new XDocument();
            // The XmlWriter from XDocument.CreateWriter fills xmlDocument in place, so the
            // document is only complete once the writer has been closed.
            using (var writer = xmlDocument.CreateWriter())
            {
                GenerateXml(writer, obDatabaseDifferences.Database1, obDatabaseDifferences, enOptions, connectionStringProperties);
                // Closed before GenerateReport reads xmlDocument, so every node the writer
                // produced is already in the tree.
                writer.Close();
                using (var rrIcon = new MemoryStream())
                {
                    Resources.rrproject.Save(rrIcon, System.Drawing.Imaging.ImageFormat.Png);
                    // Save leaves the stream at its end, so it is rewound for the generator to
                    // read the PNG bytes from the start.
                    rrIcon.Position = 0;
                    var scriptString = File.Exists(scriptFile) ? File.ReadAllText(scriptFile) : string.Empty;
                    // The generator gets an empty static-data set and a deployment holding no
                    // warnings plus the script text. The current local time is stamped on the
                    // report.
                    return reportGenerator.GenerateReport(xmlDocument, StaticDataInfo.Empty,
                        new SqlDeployment(new CompareWarning[0], scriptString), DateTimeOffset.Now, true, "ReadyRoll", rrIcon);
                }
            }
        }

        /// <summary>
        /// Joins four HTML fragments in this order: an inline style block, the rosette image as a
        /// base64 PNG data URI, a fixed message, and a link. The CSS classes in the style block
        /// match those used by the image and the link.
        /// </summary>
        private static string GetLicensingMessage()
        {
            var encodedRosette = GetEncodedRosette();
            var styles = "<style>.rosette{margin-top:-2px;margin-right:2px;} .licence-message{color:#ffffff;background-color:#373737;} .more-link{margin-left:5px;color:#73c0ef;} .more-link:hover{color:#3ca5df;}</style>";
            var rosette = String.Format("<img class=\"rosette\" src=\"data:image/png;base64,{0}\" />",
                encodedRosette);
            var message = "This report is a ReadyRoll Pro feature.";
            var link = "<a class=\"more-link\" target=\"_blank\" href=\"https://www.vendor.example/RR/find-out-more-about-pro\">Find out more</a>";

            return string.Format("{0}{1}{2}{3}", styles, rosette, message, link);
        }

        private static string GetEncodedRosette()
        {
            using (var ms = new MemoryStream())
            {
                Resources.rosettesmall.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                // Rewound after Save so that Base64ImageEncoder encodes the whole PNG and not an
                // empty remainder.
                ms.Position = 0;
                return Base64ImageEncoder.Encode(ms);
            }
        }

        /// <summary>
        /// The order matters: the stylesheet is loaded, the XML is written to tempFile, the writer
        /// is closed, and only then is the transform run from file to file.
        /// </summary>
        private static string GenerateReportSimple(string transformedTempFile, IDatabaseDifferences obDatabaseDifferences,
            IComparisonOptions enOptions, ConnectionStringProperties connectionStringProperties, string tempFile)
        {
            // Script blocks are enabled because the embedded stylesheet may hold them, and loading
            // such a stylesheet with scripts disabled makes its script code unavailable.
            var xsltSettings = new XsltSettings { EnableScript = true };

            // The stylesheet text comes from a resource string and is read through an XmlReader
            // over a StringReader.
            using (var rdr = new StringReader(Resources.SQLCompareSimpleHTMLReport))
            using (var stylesheetReader = XmlReader.Create(rdr))
            using (var xslXmlTextWriter = new XmlTextWriter(tempFile, System.Text.Encoding.Unicode))
            {
                var myXslTransform = new XslCompiledTransform();
                myXslTransform.Load(stylesheetReader, xsltSettings, new XmlUrlResolver());
                GenerateXml(xslXmlTextWriter, obDatabaseDifferences.Database1, obDatabaseDifferences, enOptions, connectionStringProperties);
                // Must close before Transform, because the transform reads tempFile from disk and
                // would otherwise see a partly flushed file.
                xslXmlTextWriter.Close();
                myXslTransform.Transform(tempFile, transformedTempFile);

                // The HTML is returned as a string. Both files are deleted afterwards by the
                // caller's finally block.
                return File.ReadAllText(transformedTempFile);
            }
        }

        /// <summary>
        /// Writes one comparison element. It holds two datasource entries, id 1 and id 2, followed
        /// by a differences element. Only differences that are both selected and not identical are
        /// written. Each one gets two object elements and a comparisonstrings block of paired
        /// script lines. Every start element here has a matching end, so the writer's nesting stays
        /// balanced for both the XDocument writer and the file writer.
        /// </summary>
        private static void GenerateXml(XmlWriter writer, IDatabase dbSourceDatabase,
            IDatabaseDifferences obDatabaseDifferences, IComparisonOptions options, ConnectionStringProperties connectionStringProperties)
        {
            writer.WriteStartDocument();

            writer.WriteStartElement("comparison");
            writer.WriteAttributeString("direction", "1to2");
            // The timestamp uses the invariant culture, so the attribute format does not depend on
            // the machine locale.
            writer.WriteAttributeString("timestamp", DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture));

            writer.WriteStartElement("datasources");

            // Datasource 1 describes the source database, using the server and database names of
            // dbSourceDatabase.
            writer.WriteStartElement("datasource");
            writer.WriteAttributeString("type", "live");
            writer.WriteAttributeString("id", "1");
            writer.WriteStartElement("server");
            writer.WriteString(dbSourceDatabase.ServerName);
            writer.WriteEndElement(); // server
            writer.WriteStartElement("database");
            writer.WriteString(dbSourceDatabase.DatabaseName);
            writer.WriteEndElement(); // database
            writer.WriteEndElement(); // datasource

            // Datasource 2 is filled from the connection string, not from Database2 of the
            // differences.
            writer.WriteStartElement("datasource");
            writer.WriteAttributeString("type", "live");
            writer.WriteAttributeString("id", "2");
            writer.WriteStartElement("server");
            writer.WriteString(connectionStringProperties.DatabaseServer);
            writer.WriteEndElement(); // server
            writer.WriteStartElement("database");
            writer.WriteString(connectionStringProperties.DatabaseName);
            writer.WriteEndElement(); // database
            writer.WriteEndElement(); // datasource

            writer.WriteEndElement(); // datasources

            writer.WriteStartElement("differences");

            foreach (var difference in obDatabaseDifferences)
            {
                // Identical differences are skipped before the Selected check, so they never
                // appear in the XML, whether or not they are selected.
                if (difference.Type != DatabaseDifferenceType.Identical)
                {
                    if (difference.Selected)
                    {
                        writer.WriteStartElement("difference");

                        writer.WriteAttributeString("objecttype", difference.ObjectType.ToString().ToLowerInvariant());
                        writer.WriteAttributeString("status", difference.Type.ToString().Trim().ToLowerInvariant());

                        // The fqn joins the lower-cased object type and name with a hyphen. For
                        // example, object type Table and name dbo.Orders give "table-dbo.orders".
                        writer.WriteAttributeString("fqn", string.Format("{0}-{1}", difference.ObjectType.ToString().ToLowerInvariant(), difference.Name.ToLower()));

                        switch (difference.Type)
                        {
                            // For InConnection only object 1 carries an owner and a name. Object 2
                            // is written with an empty owner and no text.
                            case DatabaseDifferenceType.InConnection:
                                writer.WriteStartElement("object");
                                writer.WriteAttributeString("owner", difference.ObjectIn1.Owner);
                                writer.WriteAttributeString("id", "1");
                                writer.WriteString(difference.ObjectIn1.Name);
                                writer.WriteEndElement(); // object

                                writer.WriteStartElement("object");
                                writer.WriteAttributeString("owner", "");
                                writer.WriteAttributeString("id", "2");
                                writer.WriteEndElement(); // object
                                break;
                            // For InScript it is the mirror image: object 1 is blank and only
                            // object 2 carries an owner and a name.
                            case DatabaseDifferenceType.InScript:
                                writer.WriteStartElement("object");
                                writer.WriteAttributeString("owner", "");
                                writer.WriteAttributeString("id", "1");
                                writer.WriteEndElement(); // object

                                writer.WriteStartElement("object");
                                writer.WriteAttributeString("owner", difference.ObjectIn2.Owner);
                                writer.WriteAttributeString("id", "2");
                                writer.WriteString(difference.ObjectIn2.Name);
                                writer.WriteEndElement(); // object
                                break;
                            // Every other non-identical type writes both objects in full.
                            default:
                                writer.WriteStartElement("object");
                                writer.WriteAttributeString("owner", difference.ObjectIn1.Owner);
                                writer.WriteAttributeString("id", "1");
                                writer.WriteString(difference.ObjectIn1.Name);
                                writer.WriteEndElement(); // object

                                writer.WriteStartElement("object");
                                writer.WriteAttributeString("owner", difference.ObjectIn2.Owner);
                                writer.WriteAttributeString("id", "2");
                                writer.WriteString(difference.ObjectIn2.Name);
                                writer.WriteEndElement(); // object
                                break;
                        }

                        writer.WriteStartElement("comparisonstrings");

                        // Both objects are scripted with the same comparison options. Each entry's
                        // Sql is then split into lines and paired by position.
                        var list1 = difference.ObjectIn1.ScriptObject(options).ToList();
                        var list2 = difference.ObjectIn2.ScriptObject(options).ToList();
                        // The loop runs over the longer of the two script lists. For example,
                        // counts 3 and 2 give 3 passes, and the last pass has no right-hand entry.
                        int numberOfLinesToScan = list1.Count;
                        if (list2.Count > list1.Count)
                        {
                            numberOfLinesToScan = list2.Count;
                        }

                        for (int i = 0; i < numberOfLinesToScan; i++)
                        {
                            var moreRowsLeft = false;
                            string[] leftLines;

                            // When i is past the end of list1, the List indexer throws
                            // ArgumentOutOfRangeException. The catch then stands in for the
                            // missing left side.
                            try
                            {
                                leftLines = list1[i].Sql.Split('\n');
                            }
                            catch (ArgumentOutOfRangeException)
                            {
                                // The missing side becomes blank lines, as many as the other
                                // side's entry has after splitting on '\n'.
                                leftLines = new string[list2[i].Sql.Split('\n').Length];

                                for (int n = 0; n < leftLines.Length; n++)
                                {
                                    leftLines[n] = string.Empty;
                                }
                            }

                            string[] rightLines;

                            try
                            {
                                // Same fallback for the right side when i is past the end of
                                // list2.
                                rightLines = list2[i].Sql.Split('\n');
                            }
                            catch (ArgumentOutOfRangeException)
                            {
                                rightLines = new string[list1[i].Sql.Split('\n').Length];

                                for (int n = 0; n < leftLines.Length; n++)
                                {
                                    rightLines[n] = string.Empty;
                                }
                            }

                            // moreRowsLeft records which side has lines left over after pairing.
                            // When both sides have the same count it stays false.
                            if (leftLines.Length > rightLines.Length)
                            {
                                moreRowsLeft = true;
                            }

                            var j = 0;
                            // Lines are paired up to the shorter length, and j keeps that count
                            // for the leftover loop. For example, 5 left lines and 3 right lines
                            // give j = 3.
                            for (; j < leftLines.Length && j < rightLines.Length; j++)
                            {
                                writer.WriteStartElement("line");
                                // The comparison runs on the untrimmed text, ignoring case. Lines
                                // that differ only in surrounding whitespace, such as a trailing
                                // '\r' left by the split, are marked different even though both
                                // sides are written trimmed.
                                writer.WriteAttributeString("type",
                                    string.Compare(leftLines[j], rightLines[j],
                                        StringComparison.OrdinalIgnoreCase) == 0
                                        ? "same"
                                        : "different");

                                writer.WriteStartElement("left");
                                writer.WriteString(leftLines[j].Trim());
                                writer.WriteEndElement(); // left

                                writer.WriteStartElement("right");
                                writer.WriteString(rightLines[j].Trim());
                                writer.WriteEndElement(); // right

                                writer.WriteEndElement(); // line
                            }

                            // Write left-overs
                            var longestList = rightLines;
                            // With 5 left and 3 right lines, longestList becomes leftLines.
                            // Indexes 3 and 4 are then written as different, with text on the left
                            // and an empty right. With equal counts, the loop below writes
                            // nothing.
                            if (moreRowsLeft)
                            {
                                longestList = leftLines;
                            }

                            for (int k = j; k < longestList.Length; k++)
                            {
                                writer.WriteStartElement("line");
                                writer.WriteAttributeString("type", "different");

                                writer.WriteStartElement("left");
                                // Only the side that owns the leftover lines gets text. The other
                                // side's element is written empty, so every line element keeps
                                // both a left and a right child.
                                if (moreRowsLeft)
                                {
                                    writer.WriteString(longestList[k].Trim());
                                }
                                writer.WriteEndElement(); // left

                                writer.WriteStartElement("right");
                                if (!moreRowsLeft)
                                {
                                    writer.WriteString(longestList[k].Trim());
                                }
                                writer.WriteEndElement(); // right

                                writer.WriteEndElement(); // line
                            }
                        }

                        writer.WriteEndElement(); // comparisonstrings
                        writer.WriteEndElement(); // difference
                    }
                }
            }

            writer.WriteEndElement(); // differences
            writer.WriteEndElement(); // comparison

            writer.WriteEndDocument();
        }
    }
}
