/*
 * Writes a release artifact into a folder: the project files under Project, an optional snapshot
 * package file, the targeted deployment script, change and drift HTML reports under Reports, and
 * an optional migration log state JSON file. Export creates the output folder and then calls each
 * writer in a fixed order, and each writer builds its own path under that folder. An exception
 * from any writer stops the export and leaves the files already written in place.
 */
using System.IO;
using System.Text;
using ZalriLio.DLMAutomation.Compare.Domain.ReleaseArtifacts;
using ZalriLio.DLMAutomation.Shared.Extensions;
using ZalriLio.Shared.OSAbstractions.File;

namespace ZalriLio.DLMAutomation.Compare.Import
{
    public class ZalrilioDatabaseReleaseArtifactExporter
    {
        private readonly IFileSystem _fileSystem;

        public ZalrilioDatabaseReleaseArtifactExporter(IFileSystem fileSystem)
        {
            _fileSystem = fileSystem;
        }

        public void Export(string outputFolder, ZalrilioDatabaseReleaseArtifact zalrilioDatabaseReleaseArtifact)
        {
            _fileSystem.CreateDirectory(outputFolder);

            WriteFilesToProjectFolder(outputFolder, zalrilioDatabaseReleaseArtifact.ZalrilioDatabaseProject);
            WriteSnapshotBytes(outputFolder, zalrilioDatabaseReleaseArtifact.SnapshotPackageBytes);
            WriteTargetedDeploymentScript(outputFolder, zalrilioDatabaseReleaseArtifact.PatchScript);
            WriteReports(outputFolder, zalrilioDatabaseReleaseArtifact);
            WritePreReleaseMigrationLogState(outputFolder, zalrilioDatabaseReleaseArtifact.PreReleaseMigrationLogState);
        }

        private void WriteFilesToProjectFolder(string outputFolder, Domain.Projects.ZalrilioDatabaseProject zalrilioDatabaseProject)
        {
            string projectFolder = Path.Combine(outputFolder, "Project");
            _fileSystem.WriteFilesToDisk(projectFolder, zalrilioDatabaseProject.Files);
        }

        private void WriteSnapshotBytes(string outputFolder, byte[] snapshotBytes)
        {
            // A null snapshot writes no file at all, rather than an empty file.
            if (snapshotBytes == null) { return; }

            string snapshotFilePath = Path.Combine(outputFolder, "SnapshotPackageBytes.bin");
            _fileSystem.WriteAllBytes(snapshotFilePath, snapshotBytes);
        }

        private void WriteTargetedDeploymentScript(string outputFolder, string targetedDeploymentScript)
        {
            // The script is written even when it is empty.
            var targetedDeploymentScriptFilePath = Path.Combine(outputFolder, "TargetedDeploymentScript.sql");
            _fileSystem.WriteAllText(targetedDeploymentScriptFilePath, targetedDeploymentScript, Encoding.UTF8);
        }

        private void WriteReports(string outputFolder, ZalrilioDatabaseReleaseArtifact zalrilioDatabaseReleaseArtifact)
        {
            var reportsFolder = Path.Combine(outputFolder, "Reports");
            // Reports is created explicitly before both report files are written into it.
            _fileSystem.CreateDirectory(reportsFolder);

            var changesReportFilePath = Path.Combine(reportsFolder, "Changes.html");
            _fileSystem.WriteAllText(changesReportFilePath, zalrilioDatabaseReleaseArtifact.DiffReport, Encoding.UTF8);

            var driftReportFilePath = Path.Combine(reportsFolder, "Drift.html");
            _fileSystem.WriteAllText(driftReportFilePath, zalrilioDatabaseReleaseArtifact.DriftReport, Encoding.UTF8);
        }

        private void WritePreReleaseMigrationLogState(string outputFolder, string preReleaseMigrationLogState)
        {
            // Both null and empty state skip the file, so an empty string is not written as an
            // empty JSON file.
            if (string.IsNullOrEmpty(preReleaseMigrationLogState)) { return; }

            string preReleaseMigrationLogStateFilePath = Path.Combine(outputFolder, "PreReleaseMigrationLogState.json");
            _fileSystem.WriteAllText(preReleaseMigrationLogStateFilePath, preReleaseMigrationLogState, Encoding.UTF8);
        }
    }
}
