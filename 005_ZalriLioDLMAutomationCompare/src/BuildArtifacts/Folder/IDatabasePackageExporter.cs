/*
 * Contract for writing a database package's files into a folder; the implementation puts state
 * scripts and optional documentation under the db folder.
 */
using ZalriLio.DLMAutomation.Compare.Documentation;
using ZalriLio.DLMAutomation.Compare.Domain.BuildArtifacts;
using ZalriLio.DLMAutomation.Compare.Domain.Projects;

namespace ZalriLio.DLMAutomation.Compare.BuildArtifacts.Folder
{
    internal interface IDatabasePackageExporter
    {
        void ExportToFolder (DatabasePackage databasePackage, string folderPath);
    }
}
