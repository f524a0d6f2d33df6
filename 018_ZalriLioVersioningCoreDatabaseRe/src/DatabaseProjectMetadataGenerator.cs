/*
 * Builds a small XML metadata file that describes a database project, writes it into the project
 * folder and returns its FileInfo. CreateProjectMetadataFile gets the target path from
 * _getDatabaseMetadataFile and creates the folder if it is missing. It then fills a
 * DatabaseInformation root with fixed defaults, the project's collation and a major version taken
 * from its SqlDsp, and saves the file. The location comes from databaseProject.ProjectFolder at
 * the moment of the call, so a caller that wants the file somewhere else must point that property
 * there first.
 */
using System.IO;
using System.Xml;
using ZalriLio.Versioning.Core.DatabaseRefresh.Properties;
using ZalriLio.Versioning.Core.VersioningProject;

namespace ZalriLio.Versioning.Core.DatabaseRefresh
{
    // ReSharper disable once InconsistentNaming
    public static class DatabaseProjectMetadataGenerator
    {
        /// <summary>
        /// The leading ".\" is combined with the project folder's full path, so the file lands
        /// directly inside that folder; DatabaseProjectSynchronization filters out this same file
        /// name when it lists the folder's files.
        /// </summary>
        private const string DatabaseMetadataPath = @".\ZalriLioDatabaseInfo.xml";

        public static FileInfo CreateProjectMetadataFile(IDatabaseProject databaseProject)
        {
            var projectFile = _getDatabaseMetadataFile(databaseProject);

            // A project folder that does not exist yet is created here, so Save below has a
            // directory to write into.
            if (!projectFile.Directory.Exists)
            {
                projectFile.Directory.Create();
            }

            var document = new XmlDocument();

            var databaseInfo = document.CreateElement("DatabaseInformation");
            // The Version attribute is fixed and describes the file format. DatabaseVersion below
            // holds the SQL Server version.
            databaseInfo.SetAttribute("Version", "2");
            document.AppendChild(databaseInfo);

            databaseInfo.AppendChild(_createElementWithText(document, "ScriptFileEncoding", "UTF8"));
            databaseInfo.AppendChild(_createElementWithText(document, "DefaultCollation", databaseProject.Collation));
            databaseInfo.AppendChild(_createElementWithText(document, "DefaultSchema", "dbo"));
            databaseInfo.AppendChild(_createElementWithText(document, "DefaultUser", "dbo"));
            databaseInfo.AppendChild(_createElementWithText(document, "DefaultFilegroup", "PRIMARY"));
            // An SqlDsp value with no mapping gives the text "Unknown" rather than throwing.
            var databaseVersion = DatabaseVersionProvider.GetVersionFromSqlDsp(databaseProject.SqlDsp);
            databaseInfo.AppendChild(_createElementWithText(document, "DatabaseVersion", databaseVersion));
            databaseInfo.AppendChild(_createElementWithText(document, "MaxDataFileSize", "10485760"));

            var writeToFileOptions = document.CreateElement("WriteToFileOptions");
            // InnerXml parses the resource text as a fragment. Malformed resource XML would throw
            // XmlException before anything is saved.
            writeToFileOptions.InnerXml = Resources.ZalriLioWriteToFileOptions;
            databaseInfo.AppendChild(writeToFileOptions);

            var dataFileSet = document.CreateElement("DataFileSet");
            // A data file set with Count 0 declares that no extra data files are listed.
            dataFileSet.AppendChild(_createElementWithText(document, "Count", "0"));
            databaseInfo.AppendChild(dataFileSet);

            // Save replaces any file already at this path.
            document.Save(projectFile.FullName);

            return new FileInfo(projectFile.FullName);
        }

        private static XmlElement _createElementWithText(XmlDocument doc, string elementName, string innerText)
        {
            var element = doc.CreateElement(elementName);
            element.InnerText = innerText;
            return element;
        }

        /// <summary>
        /// The returned path is only computed; nothing is checked or created on disk here.
        /// </summary>
        private static FileInfo _getDatabaseMetadataFile(IDatabaseProject databaseProject)
        {
            return new FileInfo(Path.Combine(databaseProject.ProjectFolder.FullName, DatabaseMetadataPath));
        }
    }
}
