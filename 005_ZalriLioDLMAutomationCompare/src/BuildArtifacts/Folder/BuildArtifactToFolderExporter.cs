/*
 * Writes a build artifact's contents into a folder by dispatching on its runtime type to the
 * matching exporter; the zip and NuGet packers and the publisher all work from the folder it
 * fills.
 */
using ZalriLio.DLMAutomation.Compare.Domain.BuildArtifacts;
using ZalriLio.DLMAutomation.Shared.Errors;

namespace ZalriLio.DLMAutomation.Compare.BuildArtifacts.Folder
{
    internal class BuildArtifactToFolderExporter : IBuildArtifactToFolderExporter
    {
        private readonly IDatabasePackageExporter _databasePackageExporter;
        private readonly IZalrilioDatabaseBuildArtifactExporter _zalrilioDatabaseBuildArtifactExporter;

        public BuildArtifactToFolderExporter(IDatabasePackageExporter databasePackageExporter, IZalrilioDatabaseBuildArtifactExporter zalrilioDatabaseBuildArtifactExporter)
        {
            _databasePackageExporter = databasePackageExporter;
            _zalrilioDatabaseBuildArtifactExporter = zalrilioDatabaseBuildArtifactExporter;
        }

        public void Export(IBuildArtifact buildArtifact, string folderPath)
        {
            // Each matched case returns, so reaching the throw means the artifact's type has no
            // exporter. For example, any other IBuildArtifact implementation ends there with an
            // error that names the operation and the type's full name.
            switch (buildArtifact)
            {
                case DatabasePackage databasePackage:
                    _databasePackageExporter.ExportToFolder(databasePackage, folderPath);
                    return;
                case ZalrilioDatabaseBuildArtifact zalrilioDatabaseBuildArtifact:
                    _zalrilioDatabaseBuildArtifactExporter.ExportToFolder(zalrilioDatabaseBuildArtifact, folderPath);
                    return;
            }
            throw TerminatingException.New(CoreErrors.ProjectTypeNotSupported, null, buildArtifact, "Exporting build artifact to folder", buildArtifact.GetType().ToString());
        }
    }
}
