using ZalriLio.DLMAutomation.Compare.SchemaSources;
using ZalriLio.DLMAutomation.Shared.Domain;

namespace ZalriLio.DLMAutomation.Compare.Commands
{
    /// <summary>
    /// This is an immutable set of deployment options shared by the plain and migration-project
    /// release executors. Each value is fixed at construction and exposed read-only.
    /// </summary>
    public sealed class DeployReleaseArtifactParameters
    {
        public DeployReleaseArtifactParameters(
            DatabaseConnection deployToDatabase,
            bool skipPreUpdateSchemaCheck,
            bool skipPostUpdateSchemaCheck,
            int commandTimeout,
            WarningSeverity abortOnWarningLevel,
            bool disableMonitorAnnotation)
        {
            DeployToDatabase = deployToDatabase;
            SkipPreUpdateSchemaCheck = skipPreUpdateSchemaCheck;
            SkipPostUpdateSchemaCheck = skipPostUpdateSchemaCheck;
            // The timeout is applied to the update script statements and to the deployment marker
            // statement.
            CommandTimeout = commandTimeout;
            AbortOnWarningLevel = abortOnWarningLevel;
            // When this is true, no xp_logevent call is made after a successful update.
            DisableMonitorAnnotation = disableMonitorAnnotation;
        }

        /// <summary>
        /// Specify the database to deploy to.
        /// </summary>
        public DatabaseConnection DeployToDatabase
        {
            get;
        }

        /// <summary>
        /// Specify whether to skip the pre-update schema check.
        /// </summary>
        public bool SkipPreUpdateSchemaCheck
        {
            get;
        }

        /// <summary>
        /// Specify whether to skip the post-update schema check.
        /// </summary>
        public bool SkipPostUpdateSchemaCheck
        {
            get;
        }

        /// <summary>
        /// Specify a custom command timeout for the SQL statements of the update script.
        /// </summary>
        public int CommandTimeout
        {
            get;
        }

        /// <summary>
        ///  Specify which kind of warnings in the update script should cause the deployment to abort.
        /// </summary>
        public WarningSeverity AbortOnWarningLevel
        {
            get;
        }

        /// <summary>
        /// Specify whether to skip logging a deployment event to the SQL Server error log
        /// after the update script has been applied.
        /// </summary>
        public bool DisableMonitorAnnotation
        {
            get;
        }
    } 
}
