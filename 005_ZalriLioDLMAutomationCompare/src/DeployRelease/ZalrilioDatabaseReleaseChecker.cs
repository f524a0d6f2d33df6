/*
 * Checks, before a deployment, that the target database's migration log still matches the state
 * recorded in a release artifact. The retriever compares the live log, read from the schema named
 * in the project settings, against the artifact's pre-release state. A match logs success and
 * returns. Any mismatch logs the extra and missing migrations and then stops the deployment with a
 * terminating error.
 */
using System.Linq;
using ZalriLio.DLMAutomation.Compare.Domain.ReleaseArtifacts;
using ZalriLio.DLMAutomation.ReadyRoll.MigrationLog;
using ZalriLio.DLMAutomation.Shared.Errors;
using ZalriLio.DLMAutomation.Shared.Logging;
using ZalriLio.Versioning.Core.VersioningProject;

namespace ZalriLio.DLMAutomation.Compare.DeployRelease
{
    internal class ZalrilioDatabaseReleaseChecker : IZalrilioDatabaseReleaseChecker
    {
        readonly IMigrationLogStateRetriever _migrationLogStateRetriever;
        readonly ILog _log;

        public ZalrilioDatabaseReleaseChecker(IMigrationLogStateRetriever migrationLogStateRetriever, ILog log)
        {
            _migrationLogStateRetriever = migrationLogStateRetriever;
            _log = log;
        }

        public void PerformPreCheck(ZalrilioDatabaseReleaseArtifact releaseArtifact, string databaseConnectionString,
            IDatabaseProject readyRollDatabaseProject)
        {
            _log.Info("Checking the target database is in the expected state before deploying.");
            var result = _migrationLogStateRetriever.HasStateChanged(databaseConnectionString, readyRollDatabaseProject.Settings.MigrationLogSchemaName, releaseArtifact.PreReleaseMigrationLogState);
            if (result.Equal)
            {
                _log.Info("Pre-check completed successfully.");
                return;
            }
            

            // These two listings only inform the log; the exception below is thrown whenever the
            // result is not equal, even if both lists are empty.
            if (result.Additional.Any())
            {
                _log.Info("Additional migrations have been run on the target database that were not applied when this release artifact was created:");
                result.Additional.ToList().ForEach(x => _log.Info("    " + x));
            }

            if (result.Missing.Any())
            {
                _log.Info("Some migrations that had been applied when this release artifact was created cannot be detected on the target database:");
                result.Missing.ToList().ForEach(x=> _log.Info("    " + x));
            }
            throw TerminatingException.New(ZalriLio.DLMAutomation.Shared.Errors.CoreErrors.MigrationLogStateNotIdentical);
        }
    }
}
