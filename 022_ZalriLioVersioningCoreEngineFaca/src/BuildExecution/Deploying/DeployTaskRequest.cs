using ZalriLio.Versioning.Core.VersioningProject;

namespace ZalriLio.Versioning.Core.BuildExecution.Deploying
{
    /// <summary>
    /// A deploy script to run on the project's target database.
    /// </summary>
    public class DeployTaskRequest
    {
        public IDatabaseProject DatabaseProject { get; set; }

        public string ConnectionString { get; set; }

        public string DatabaseName { get; set; }

        public string SnapshotPackagePath { get; set; }

        public string DeployScriptFile { get; set; }
    }
}
