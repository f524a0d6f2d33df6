/*
 * Release artifact for a database project, holding the patch script, the diff and drift reports,
 * snapshot bytes and a pre-release migration log state alongside the project. Every value is set
 * once in the constructor with no checks, so any of them may be null.
 */
using ZalriLio.DLMAutomation.Compare.Domain.Projects;

namespace ZalriLio.DLMAutomation.Compare.Domain.ReleaseArtifacts
{
    public class ZalrilioDatabaseReleaseArtifact : IReleaseArtifact
    {
        public string PatchScript { get; }

        public ZalrilioDatabaseProject ZalrilioDatabaseProject { get; }
        
        public string DiffReport { get; }
        
        public string DriftReport { get; }
        
        public byte[] SnapshotPackageBytes { get; }
        
        /// <summary>
        /// Kept as a plain string exactly as given; nothing here parses it.
        /// </summary>
        public string PreReleaseMigrationLogState { get; }
        
        public ZalrilioDatabaseReleaseArtifact(string patchScript, string diffReport, string driftReport, ZalrilioDatabaseProject zalrilioDatabaseProject, 
            byte[] snapshotPackageBytes, string preReleaseMigrationLogState)
        {
            PatchScript = patchScript;
            DiffReport = diffReport;
            DriftReport = driftReport;
            ZalrilioDatabaseProject = zalrilioDatabaseProject;
            SnapshotPackageBytes = snapshotPackageBytes;
            PreReleaseMigrationLogState = preReleaseMigrationLogState;
        }
    }
}
