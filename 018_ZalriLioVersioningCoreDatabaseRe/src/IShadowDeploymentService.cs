/*
 * Declares deploying and dropping a project's shadow database; both calls accept a cancellation
 * token and a SQL command logging strategy, and deployment also takes a baseline of migrations.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using ZalriLio.Versioning.Core.Connections;
using ZalriLio.Versioning.Core.SqlCommandExecution;
using ZalriLio.Versioning.Core.SqlCommandExecution.Logging;
using ZalriLio.Versioning.Core.VersioningProject;
using ZalriLio.Versioning.Core.VersioningProjectMigrations;
using System.Threading;
using ZalriLio.Versioning.Engine.Api.VersioningProject;

namespace ZalriLio.Versioning.Core.DatabaseRefresh
{
    public interface IShadowDeploymentService
    {
        void DeployShadowDatabase(
            IDatabaseProject databaseProject,
            CancellationToken cancellationToken,
            ISqlCmdLoggingStrategy loggingStrategy,
            IEnumerable<IMigration> baseline);

        /// <summary>
        /// Takes the shadow connection, settings and folder path rather than the project, so a
        /// caller can drop a shadow database with those values alone.
        /// </summary>
        void DropShadowDatabase(
            DatabaseConnectionInfo shadowConnectionInfo,
            DatabaseProjectSettings settings,
            string projectFolderPath,
            CancellationToken cancellationToken,
            ISqlCmdLoggingStrategy loggingStrategy);
    }
}
