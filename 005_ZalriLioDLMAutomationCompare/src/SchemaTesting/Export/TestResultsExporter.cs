/*
 * Writes test results to a file in JUnit or MSTest form through an injected file system. Export
 * first checks that the target is not an existing file (unless overwrite is set) and not an
 * existing directory, then settles the format. JUnit output is the raw XML as it is; MSTest output
 * comes from running that XML through an XSLT embedded in the assembly. The text is written as
 * UTF-8 without a byte-order mark, and the transform is loaded fresh for each MSTest export.
 */
namespace ZalriLio.DLMAutomation.Compare.SchemaTesting.Export
{
    using System;
    using System.IO;
    using System.Text;
    using System.Xml;
    using System.Xml.Xsl;
    using Shared;
    using Shared.Errors;
    using Shared.Logging;
    using ZalriLio.Shared.OSAbstractions.File;

    internal class TestResultsExporter: ITestResultsExporter
    {
        /// <summary>
        /// All file checks and the final write go through this abstraction rather than System.IO
        /// directly.
        /// </summary>
        private readonly IFileSystem _fileSystem;
        private readonly ILog _log;

        public TestResultsExporter(IFileSystem fileSystem, ILog log)
        {
            Guard.ArgumentNotNull(fileSystem, nameof(fileSystem));
            Guard.ArgumentNotNull(log, nameof(log));

            _fileSystem = fileSystem;
            _log = log;
        }

        public void Export(TestResults testResults, string exportPath, TestResultsFormat format, bool overwrite)
        {
            // An existing file blocks the export unless overwrite is set; a directory at the path
            // blocks it either way.
            if (!overwrite && _fileSystem.FileExists(exportPath))
                throw TerminatingException.New(CoreErrors.FileAlreadyExists, null, exportPath, exportPath);
            if (_fileSystem.DirectoryExists(exportPath))
                throw TerminatingException.New(CoreErrors.DirectoryWithSameNameAsFileAlreadyExists, null, exportPath, exportPath);

            // A path with no extension gives an empty string here, which never matches ".trx".
            var extension = Path.GetExtension(exportPath);
            // Default only switches to MSTest on an exact lowercase ".trx" extension; anything else,
            // including ".TRX", is written as JUnit.
            if (format == TestResultsFormat.Default && extension == ".trx")
                format = TestResultsFormat.MsTest;

            string content;
            switch (format)
            {
                case TestResultsFormat.Default:
                case TestResultsFormat.JUnit:
                    // The results are already JUnit XML, so Default and JUnit write the source
                    // text unchanged.
                    content = testResults.SourceXml;
                    break;
                case TestResultsFormat.MsTest:
                    // The file name without its extension becomes the test run name in the MSTest
                    // output.
                    content = TransformJUnitToMsTest(testResults.SourceXml, Path.GetFileNameWithoutExtension(exportPath));
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(format), format, null);
            }

            _log.Verbose($"Writing tests results to '{exportPath}'");
            // UTF8Encoding(false) leaves out the byte-order mark.
            _fileSystem.WriteAllText(exportPath, content, new UTF8Encoding(false));
        }

        /// <summary>
        /// Streams the JUnit XML through the compiled transform into a string, with the XML
        /// declaration left out and indentation on.
        /// </summary>
        private string TransformJUnitToMsTest(string junitXml, string resultsPageTitle)
        {
            var junitToMsTestTransform = GetJUnitToMsTestTransform();
            var outputBuilder = new StringBuilder();
            _log.Debug("Transforming junit to MsTest format.");
            using (var reader = XmlReader.Create(new StringReader(junitXml)))
            using (var writer = XmlWriter.Create(outputBuilder, new XmlWriterSettings { OmitXmlDeclaration = true, Indent = true }))
            {
                var argumentList = new XsltArgumentList();
                // Takes the first 24 characters of a new GUID's string form, which are its first
                // four groups, each with the hyphen that follows it (8+1+4+1+4+1+4+1).
                argumentList.AddParam("guidStub", "", Guid.NewGuid().ToString().Substring(0, 24));
                argumentList.AddParam("testRunName", "", resultsPageTitle);
                // The name of the machine running the export.
                argumentList.AddParam("computerName", "", Environment.MachineName);
                            
                junitToMsTestTransform.Transform(reader, argumentList, writer);
            }
            return outputBuilder.ToString();
        }

        /// <summary>
        /// Finds the embedded stylesheet by its exact manifest name; a missing resource gives a
        /// null stream, which is reported as a general Exception.
        /// </summary>
        private XslCompiledTransform GetJUnitToMsTestTransform()
        {
            _log.Debug("Loading transform file");
            var transform = new XslCompiledTransform();
            const string resource = "junit-to-trx.xslt";
            var assembly = typeof(TestResultsExporter).Assembly;
            using (var stream = assembly.GetManifestResourceStream(resource))
            {
                if (stream == null)
                {
                    throw new Exception("XSLT file not found");
                }

                // The StreamReader detects the encoding from a byte-order mark and defaults to
                // UTF-8 when there is none.
                using (var xmlReader = XmlReader.Create(new StreamReader(stream)))
                {
                    transform.Load(xmlReader);
                }                
            }
            return transform;
        }
    }
}
