/*
 * Checks a deployed database for schema drift against the snapshot stored at its last deployment,
 * and returns the HTML report as a string instead of writing it. PerformDriftAnalysis returns an
 * empty string when the database or its migration log table is missing or when no drift remains
 * after filtering. It returns a placeholder page when no stored snapshot can be compared. Before
 * deciding whether drift exists, it narrows the differences in place: objects that exist only in
 * the database are deselected unless the project allows dropping them, and the project's regex
 * exclusions are applied. When drift remains, a resync script is generated at the output file
 * before the report is rendered.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using ZalriLio.Versioning.Core.Connections.ConnectionStrategies;
using ZalriLio.Versioning.Core.Infrastructure.Extensions;
using ZalriLio.Versioning.Core.PendingChanges;
using ZalriLio.Versioning.Core.SnapshotPackaging;
using ZalriLio.Versioning.Core.VersioningProject;
using ZalriLio.Versioning.Core.VersioningProjectMigrations;
using ZalriLio.Versioning.Core.VersioningProjectSqlCompare;
using ZalriLio.Versioning.Engine.Api;
using ZalriLio.Versioning.Engine.Core.DatabaseInteraction.Connection;
using ReadyRoll.Comparison;
using ReadyRoll.Comparison.Facade;
using ConnectionStringProperties = ZalriLio.Versioning.Engine.Core.DatabaseInteraction.Connection.ConnectionStringProperties;

namespace ZalriLio.Versioning.Core.Reports
{
    /// <summary>
    /// Drift Analysis Report Generator - This class generates reports used to provide information about any schema
    /// differences between the target database and what is defined by schema snapshot.
    /// </summary>
    public class DriftAnalysisReportGenerator : IDriftAnalysisReportGenerator
    {
        /// <summary>
        /// Collaborators come from the constructor without null checks, and the resync script
        /// generator is used only when drift is found.
        /// </summary>
        private readonly IBuildOutput _buildOutput;
        private readonly IConnectionStringParser _connectionStringParser;
        private readonly IHtmlReportGenerator _htmlReportGenerator;
        private readonly IMigrationTableInfoRetriever _migrationTableInfoRetriever;
        private readonly IResyncScriptGenerator _resyncScriptGenerator;
        private readonly ISnapshotComparison _snapshotComparison;

        public DriftAnalysisReportGenerator(ISnapshotComparison snapshotComparison,
                                            IResyncScriptGenerator resyncScriptGenerator,
                                            IHtmlReportGenerator htmlReportGenerator, IBuildOutput buildOutput,
                                            IMigrationTableInfoRetriever migrationTableInfoRetriever, IConnectionStringParser connectionStringParser)
        {
            _snapshotComparison = snapshotComparison;
            _resyncScriptGenerator = resyncScriptGenerator;
            _htmlReportGenerator = htmlReportGenerator;
            _buildOutput = buildOutput;
            _migrationTableInfoRetriever = migrationTableInfoRetriever;
            _connectionStringParser = connectionStringParser;
        }

        /// <summary>
        /// Performs a drift analysis on a database project and creates a report at a specified location if there is
        /// any schema drift.  Also generates a re-syncing script to overwrite the schema drift.
        /// </summary>
        public string PerformDriftAnalysis(IDatabaseProject databaseProject,
                                           IDatabaseConnectionStrategy connectionStrategy, FileInfo outputFile,
                                           ReportStyle reportStyle, bool integrateWithSqlMonitor)
        {
            // The two comparison databases are disposed on every exit, including the empty-string
            // returns.
            using (var targetDatabase = ComparisonFactory.CreateDatabase())
            using (var sourceDatabase = ComparisonFactory.CreateDatabase())
            {
                var databaseConnectionInfo = databaseProject.SandboxDatabaseProperties;
                var properties = _connectionStringParser.ParseConnectionString(databaseConnectionInfo.ConnectionString);

                // Existence comes from the connection strategy here, not from a separate checker,
                // and an empty string tells the caller that no report was produced.
                if (!connectionStrategy.DatabaseExists)
                {
                    _buildOutput.Warn(databaseProject.Settings.MSBuildProjectFullPath,
                                      string.Format(
                                          "Drift report and drift correction script cannot be generated because the target database [{0}] on [{1}] does not exist.",
                                          properties.DatabaseName, properties.DatabaseServer));
                    return string.Empty;
                }

                // A target that lacks the migration log table in the project's schema gets an info
                // message and an empty result, not a warning.
                if (!_migrationTableInfoRetriever.DoesMigrationTableExist(databaseConnectionInfo,
                                                                          databaseProject.Settings.
                                                                              MigrationLogSchemaName))
                {
                _buildOutput.Info("Drift analysis will not be performed because the target database has not been deployed with ReadyRoll yet.");
                return string.Empty;
            }

                _buildOutput.Info("Starting Drift Analysis...  (because SkipDriftAnalysis=False)");

                // Compares the snapshot stored for the target with the live target database, using
                // the project's default compare options.
                var snapshotDifferences = _snapshotComparison.StoredTargetSnapshotToTargetDatabase(targetDatabase, sourceDatabase,
                                                                                               databaseConnectionInfo,
                                                                                               databaseProject.Settings,
                                                                                               CompareOptionsProvider.CreateCompareOptionsForProject(databaseProject));

                // Unlike the two earlier exits, this returns a placeholder drift page carrying the
                // warning text instead of an empty string.
                if (snapshotDifferences == null)
                {
                _buildOutput.Warn(databaseProject.Settings.MSBuildProjectFullPath, string.Format("{0}","No schema snapshot could be retrieved from the target database; no report will be generated until your next deployment. If you continue to see this message, then it is possible that a schema snapshot file is not being created during build. To resolve, specify the ShadowServer property in your build configuration. See https://www.vendor.example/RR/continuous-integration"));

                    return EmptyDiffReportGenerator.GenerateHtmlForEmptyDriftReport("No schema snapshot could be retrieved from the target database; no report will be generated until your next deployment. If you continue to see this message, then it is possible that a schema snapshot file is not being created during build. To resolve, specify the ShadowServer property in your build configuration. See https://www.vendor.example/RR/continuous-integration");
                }

                // The filtering changes Selected flags on the same collection and returns that
                // same instance, so later steps see the deselections.
                var snapshotDifferencesWithFiltering = ExcludeDropsFromDifferencesForRevertIfNecessary(snapshotDifferences,
                                                                                                       databaseProject);

                // Its return value is not captured, so the regex exclusions must act on the
                // collection directly, and they are applied after the drop filter.
                DifferencesSelectionHelpers.ExcludeObjectsFromComparisonByRegex(snapshotDifferencesWithFiltering, databaseProject.Settings);

                // Logging happens after both filters, so only differences that are still selected
                // and not Identical are listed.
                foreach (var difference in snapshotDifferencesWithFiltering)
                {
                    if (difference.Type == DatabaseDifferenceType.Identical || !difference.Selected)
                    {
                        continue;
                    }
                    _buildOutput.Info(string.Format("        {0} {1}: {2}", difference.Type.GetDescription(), difference.ObjectType, difference.Name));
                }

                // Drift exists only if at least one difference is both selected and not Identical.
                // If every InScript entry was deselected and the rest are Identical, no script or
                // report is made and an empty string is returned.
                if (!snapshotDifferencesWithFiltering.Any(x => x.Selected && x.Type != DatabaseDifferenceType.Identical))
                {
                    _buildOutput.Info("        No schema drift detected (the target database is in-sync with the most recently deployed project snapshot).");
                    return string.Empty;
                }

                // The resync script is written to outputFile before the report is rendered, so it
                // exists even if rendering later throws.
                _resyncScriptGenerator.GenerateResyncScript(snapshotDifferencesWithFiltering, databaseProject,
                                                            connectionStrategy, outputFile, integrateWithSqlMonitor);

                // The Interactive report receives outputFile.FullName, the same path given to the
                // resync script generator, while an unknown style throws only after the script has
                // been written.
                switch (reportStyle)
                {
                    case ReportStyle.Simple:
                        return _htmlReportGenerator.CreateSimpleHtmlReport(snapshotDifferencesWithFiltering, ComparisonOptions.Default, properties);
                    case ReportStyle.Interactive:
                        return _htmlReportGenerator.CreateHtmlReport(snapshotDifferencesWithFiltering,
                                                                     ComparisonOptions.Default, properties,
                                                                     outputFile.FullName);
                    default:
                        throw new ArgumentOutOfRangeException("reportStyle", reportStyle, null);
                }
            }
        }

        /// <summary>
        /// With DriftOptionDropMissingObjects on, the differences pass through unchanged. Otherwise
        /// every InScript difference is deselected so the resync script will not drop it, and the
        /// same instance is returned.
        /// </summary>
        private IDatabaseDifferences ExcludeDropsFromDifferencesForRevertIfNecessary(
                IDatabaseDifferences snapshotDifferences,
                IDatabaseProject databaseProject)
        {
            if (databaseProject.Settings.DriftOptionDropMissingObjects)
            {
                return snapshotDifferences;
            }
            var sb = new StringBuilder();
            var numDropped = 0;
            foreach (var difference in snapshotDifferences)
            {
                if (difference.Type != DatabaseDifferenceType.InScript) continue;
                difference.Selected = false;
                // Each entry is prefixed with ", ", so for two objects the buffer holds ", A: x,
                // B: y" and Substring(1) leaves " A: x, B: y", with only the first comma removed.
                sb.Append(string.Format(", {0} {1}: {2}", difference.Type.GetDescription(), difference.ObjectType, difference.Name));
                numDropped++;
            }
            // The message is logged only when at least one object was deselected, which also keeps
            // Substring(1) off an empty buffer.
            if (numDropped > 0)
            {
                _buildOutput.Info(string.Format("\r\n        **The following {0} non-source controlled objects will be excluded from drift correction because DriftOptionDropMissingObjects=False: \r\n            {1}", numDropped, sb.ToString().Substring(1)));
            }
            return snapshotDifferences;
        }

    }
}
