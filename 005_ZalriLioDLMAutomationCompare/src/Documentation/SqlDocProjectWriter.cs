using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using ZalriLio.DLMAutomation.Shared;
using ZalriLio.Shared.OSAbstractions.File;

namespace ZalriLio.DLMAutomation.Compare.Documentation
{
    internal class SqlDocProjectWriter : ISqlDocProjectWriter
    {
        readonly IFileSystem _fileSystem;

        public SqlDocProjectWriter(IFileSystem fileSystem)
        {
            Guard.ArgumentNotNull(fileSystem, "fileSystem");
            
            _fileSystem = fileSystem;
        }

        public void Write(string databaseName, string sqlDocProjectPath, string sqlDocFilesOutputPath)
        {
            var document = CreateSqlDocProjectFile(databaseName, sqlDocFilesOutputPath);
            // CreateNew makes the write fail, rather than overwrite, when a file already exists at
            // the project path.
            using (var file = _fileSystem.Open(sqlDocProjectPath, FileMode.CreateNew, FileAccess.Write, FileShare.None))
            {
                SerializeXml(document, file);
            }
        }

        private XDocument CreateSqlDocProjectFile(string documentedDatabaseName, string outputLocation)
        {
            // The template is read from the manifest resource named here; each option below is
            // found by its uri attribute and has its value attribute replaced.
            using (var xmlStream = GetType().Assembly.GetManifestResourceStream("SqlDocProject.sqldoc"))
            {
                var document = XDocument.Load(xmlStream);

                //Update project name to the target database (equal to the project name)
                document.XPathSelectElement("//Option[@uri='http://sqldoc/project/name/']")
                    .SetAttributeValue("value", documentedDatabaseName);

                //set project path to the temp output directory
                document.XPathSelectElement("//Option[@uri='http://sqldoc/project/outputpath/']")
                    .SetAttributeValue("value", outputLocation);

                // The year comes from the local clock at the moment the file is built.
                var copyrightText = string.Format("Copyright {0} - All Rights Reserved", DateTime.Now.Year);
                document.XPathSelectElement("//Option[@uri='http://sqldoc/project/footer/copyright/text/']")
                    .SetAttributeValue("value", copyrightText);

                //Needed for sqldoc to be able to read the project file
                //sqldoc needs the total number of options in exactly this format.
                document.XPathSelectElement("//Project")
                    .SetAttributeValue("ApproxVals", document.XPathSelectElements("//Option").Count());

                return document;
            }
        }

        static void SerializeXml(XDocument document, Stream stream)
        {
            // The declaration is set to match the UTF-8 writer below so the declared and actual
            // encodings agree.
            document.Declaration.Encoding = "utf-8";

            using (var xmlTextWriter = new XmlTextWriter(stream, Encoding.UTF8))
            {
                document.WriteTo(xmlTextWriter);
            }
        }
    }
}
