/*
 * Compares a live database's schema against the schema scripted in a project folder and has the
 * script folder builder write the selected differences back into that folder. It can also return
 * the dependency order of the programmable objects found in a folder. Both public methods build
 * comparison options from the project settings and SqlDsp, switch them to offline model sync and
 * register the folder through RegisterProjectFolder. That registration can delete the folder's
 * .sql files to recover from a duplicate definition. The comparison databases are created in using
 * blocks, so they are disposed once the work ends or throws.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using ReadyRoll.Comparison;
using ReadyRoll.Comparison.Facade;
using ZalriLio.Versioning.Core.VersioningProjectFilesystem;
using ZalriLio.Versioning.Core.VersioningProject;
using ZalriLio.Versioning.Core.VersioningProjectSqlCompare;
using ZalriLio.Versioning.Core.TransactSql;
using ZalriLio.Versioning.Core.Dependencies;
using ZalriLio.Versioning.Core.PendingChanges;
using ZalriLio.Versioning.Core.Connections;
using ZalriLio.Versioning.Core.SqlCompare;
using ZalriLio.Versioning.Engine.Api;

namespace ZalriLio.Versioning.Core.DatabaseRefresh
{
    public class ProjectComparisonService
    {
        private readonly ILogger _logger;

        /// <summary>
        /// Receives the chosen differences and writes the resulting scripts into the destination
        /// folder.
        /// </summary>
        private readonly IScriptFolderBuilder _scriptFolderBuilder;

        public ProjectComparisonService(IScriptFolderBuilder scriptFolderBuilder, ILogger logger)
        {
            _scriptFolderBuilder = scriptFolderBuilder;
            _logger = logger;
        }

        public void CompareWithProject(IDatabaseProject databaseProject,
            ProjectSyncType syncType,
            IEnumerable<IPendingChange> pendingChanges,
            DirectoryInfo destinationFolder,
            IEnumerable<DatabaseObjectType> supportedObjectTypes, bool markAsDeployed,
            DatabaseConnectionInfo syncSource)
        {
            // Live connection instructions are built from the sync source's connection string
            // alone, with null passed as the second argument.
            var sourceConnectionProperties = ConnectionPropertiesFactory.CreateLiveConnectionInstructions(syncSource.ConnectionString, null);
            var options = CompareOptionsProvider.ConfigureSqlCompareSdk(databaseProject.Settings, databaseProject.SqlDsp);
            // This allows us to do schema compares against offline projects
            options = CompareOptionsProvider.ConfigureOfflineModelSync(options);

            // The source database and the folder database are both disposed when this block exits,
            // including when registration or comparison throws.
            using (var sourceDb = ComparisonFactory.CreateDatabase())
            using (var projectDbFolder = ComparisonFactory.CreateDatabase())
            {
                _logger.Detailed("Registering database directly " + sourceConnectionProperties.DatabaseName);
                sourceDb.RegisterForSchemaComparison(sourceConnectionProperties, options);
                _logger.Detailed("Registering database from project folder " + sourceConnectionProperties.DatabaseName);
                // The source must be registered before the folder, because the comparison in the
                // next call reads both registrations.
                RegisterProjectFolder(destinationFolder, projectDbFolder, options, markAsDeployed);
                CompareDatabaseWithProject(databaseProject, syncType, sourceDb, projectDbFolder, pendingChanges, supportedObjectTypes, options, destinationFolder);
            }
        }

        /// <summary>
        /// Registers only the folder, so no live database is contacted; markAsDeployed controls the
        /// same duplicate-definition recovery as in CompareWithProject.
        /// </summary>
        public IList<FileInfo> GetProgrammableObjectDeploymentOrder(IDatabaseProject databaseProject, DirectoryInfo destinationFolder, bool markAsDeployed)
        {
            var options = CompareOptionsProvider.ConfigureSqlCompareSdk(databaseProject.Settings, databaseProject.SqlDsp);
            options = CompareOptionsProvider.ConfigureOfflineModelSync(options);

            using (var projectDbFolder = ComparisonFactory.CreateDatabase())
            {
                RegisterProjectFolder(destinationFolder, projectDbFolder, options, markAsDeployed);
                // The order is computed and returned before the folder database is disposed at the
                // end of the using.
                return _GetDeploymentOrder(projectDbFolder);
            }
        }

        /// <summary>
        /// Get the order of objects based on dependencies in the DB files.
        /// </summary>
        /// <param name="projectDbFolder">The DB file from the folder to sort.</param>
        private static IList<FileInfo> _GetDeploymentOrder(IDatabase projectDbFolder)
        {
            var comparison = ComparisonFactory.CreateComparison();
            return comparison.GetProgrammableObjectDeploymentOrder(projectDbFolder);
        }

        /// <summary>
        /// Do the database registration for the folder, with exception handling.
        /// </summary>
        private void RegisterProjectFolder(DirectoryInfo destinationFolder, IDatabase projectDbFolder, IComparisonOptions options, bool markAsDeployed)
        {
            // The folder data source is refreshed from disk, so registration reflects the files as
            // they are now.
            var targetFolder = ComparisonFactory.CreateFolderDataSource(destinationFolder.FullName);
            targetFolder.RefreshFromPath();

            try
            {
                projectDbFolder.Register(destinationFolder.FullName, targetFolder.DatabaseInformation, options);
            }
            catch (SqlException)
            {
                // SQL errors are rethrown as they are, so they never reach the file-deleting
                // recovery below.
                throw;
            }
            catch (Exception ex)
            {
                // Recovery runs only when markAsDeployed is false and the message contains
                // "duplicate definition"; every other exception is rethrown, and a failure in the
                // retry propagates to the caller.
                if (!markAsDeployed && ex.Message.Contains("duplicate definition"))
                {
                    // This is most likely to be a conflict between a programmable object and one of its edits,
                    // because a conflict between a programmable object and a migration is unexpected
                    // We can resolve the conflict by deleting everything and rebuilding, and the conflict too should be persisted
                    // to disk, so that the folders are still in sync afterwards
                    foreach (var file in destinationFolder.GetFiles("*.sql", SearchOption.AllDirectories))
                    {
                        // Every .sql file in the folder tree is removed, not just the conflicting
                        // ones.
                        file.Delete();
                    }
                    projectDbFolder.Register(destinationFolder.FullName, targetFolder.DatabaseInformation, options);
                }
                else
                {
                    throw;
                }
            }
        }

        private void CompareDatabaseWithProject(IDatabaseProject databaseProject,
           ProjectSyncType syncType,
           IDatabase sourceDb,
           IDatabase projectDbFolder,
           IEnumerable<IPendingChange> pendingChanges,
           IEnumerable<DatabaseObjectType> supportedObjectTypes, IComparisonOptions options, DirectoryInfo destinationFolder)
        {
            // Differences run from the live source to the folder and are shaped by the project
            // settings.
            var differences = sourceDb.CompareWith(projectDbFolder, options, databaseProject.Settings);
            var ruleProvider = DatabaseRuleProvider.CreateCombinedRule(sourceDb);
            // Rule violations come from the source database alone and are computed even when there
            // are no differences; ToList evaluates them once before they are handed to the
            // builder.
            var ruleViolations = DatabaseRuleValidator.FindRuleViolations(sourceDb, ruleProvider).ToList();

            // With no differences the builder is not called and the folder is left untouched.
            if (differences.Any())
            {
                // Clearing every selection first means only the differences picked below are
                // scripted.
                DifferencesSelectionHelpers.UnselectAllDifferences(differences);
                // Any non-null list takes this branch, even an empty one, which selects nothing;
                // only null falls back to selection by object type.
                if (pendingChanges != null)
                {
                    DifferencesSelectionHelpers.SelectDifferencesFromPendingChanges(pendingChanges, differences);
                } 
                else
                {
                    DifferencesSelectionHelpers.SelectDifferencesFromObjectTypes(supportedObjectTypes, databaseProject.Settings, differences);
                }
                _scriptFolderBuilder.BuildFromDifferences(databaseProject, syncType, differences,
                    options, destinationFolder, ruleViolations);
            }
        }
    }
}
