using ZalriLio.Versioning.Core.VersioningProject;

namespace ZalriLio.Versioning.Core.BuildExecution.Patching
{
    /// <summary>
    /// What to generate for a target: the patch script, and unless skipped the deploy preview and
    /// the drift analysis, each into the output directory under the name given here.
    /// </summary>
    public class PatchTaskRequest
    {
        public IDatabaseProject DatabaseProject { get; set; }

        public string ConnectionString { get; set; }

        public string DatabaseName { get; set; }

        public string OutputDirectory { get; set; }

        public string SnapshotPackagePath { get; set; }

        /// <summary>
        /// The name of a report style ("Simple" or "Interactive").
        /// </summary>
        public string ReportStyle { get; set; }

        public string PatchScriptName { get; set; }

        public bool SkipDeployPreview { get; set; }

        public bool SkipDriftAnalysis { get; set; }

        public string DeployPreviewReportFileName { get; set; }

        public string DeployPreviewSummaryFileName { get; set; }

        public string DriftReportFileName { get; set; }

        public string DriftSyncScriptFileName { get; set; }
    }
}
