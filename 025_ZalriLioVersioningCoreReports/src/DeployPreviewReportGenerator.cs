/*
 * Produces the pre-deployment HTML report for a database project and, alongside it, a plain-text
 * deployment summary that goes either into a NuSpec file's release notes or into a separate file.
 * GenerateDeployPreview first checks that the target database and its migration log table exist,
 * and if either is missing it writes a placeholder report and stops. It then compares the built
 * snapshot package with the snapshot stored for the target, logs each selected change, renders the
 * report in the requested style and writes it. Finally it rebuilds a comparison from the
 * differences, gets summary text from the summary generator and hands it to the private helper
 * that picks the summary's destination.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using ZalriLio.Versioning.Core.Connections;
using ZalriLio.Versioning.Core.DatabaseRefresh;
using ZalriLio.Versioning.Core.Infrastructure.Extensions;
using ZalriLio.Versioning.Core.PendingChanges;
using ZalriLio.Versioning.Core.SnapshotPackaging;
using ZalriLio.Versioning.Core.VersioningProject;
using ZalriLio.Versioning.Core.VersioningProjectMigrations;
using ZalriLio.Versioning.Core.VersioningProjectSqlCompare;
using ZalriLio.Versioning.Engine.Api;
using ZalriLio.Versioning.Engine.Api.VersioningProject;
using ZalriLio.Versioning.Engine.Core.DatabaseInteraction.Connection;
using ReadyRoll.Comparison;
using ReadyRoll.Comparison.Facade;

namespace ZalriLio.Versioning.Core.Reports
{
    /// <summary>
    /// Deploy Preview Report Generator - This class generates reports used to provide information about a deployment
    /// prior and after it occurring.  This class can also generate the information for Octopus release notes.
    /// </summary>
    public class DeployPreviewReportGenerator
    {
        /// <summary>
        /// Collaborators come from the constructor, which does not check them for null, and each
        /// one is used by GenerateDeployPreview.
        /// </summary>
        private readonly IBaselineStatusProvider _baselineStatusProvider;
        private readonly IBuildOutput _buildOutput;
        private readonly IDatabaseExistenceChecker _databaseExistenceChecker;
        private readonly IConnectionStringParser _connectionStringParser;
        private readonly IHtmlReportGenerator _htmlReportGenerator;
        private readonly IMigrationTableInfoRetriever _migrationTableInfoRetriever;
        private readonly IOctopusReportGenerator _octopusReportGenerator;
        private readonly ISnapshotComparison _snapshotComparison;

        public DeployPreviewReportGenerator(ISnapshotComparison snapshotComparison,
                                            IHtmlReportGenerator htmlReportGenerator, IBuildOutput buildOutput,
                                            IOctopusReportGenerator octopusReportGenerator,
                                            IBaselineStatusProvider baselineStatusProvider,
                                            IMigrationTableInfoRetriever migrationTableInfoRetriever,
                                            IDatabaseExistenceChecker databaseExistenceChecker, IConnectionStringParser connectionStringParser)
        {
            _snapshotComparison = snapshotComparison;
            _htmlReportGenerator = htmlReportGenerator;
            _buildOutput = buildOutput;
            _octopusReportGenerator = octopusReportGenerator;
            _baselineStatusProvider = baselineStatusProvider;
            _migrationTableInfoRetriever = migrationTableInfoRetriever;
            _databaseExistenceChecker = databaseExistenceChecker;
            _connectionStringParser = connectionStringParser;
        }

        /// <summary>
        /// Generate the deploy preview report for a project to a specified report file, and optionally generate a
        /// summary of the deployment to an Octopus Nuspec file or to a basic text file with no Octopus formatting.
        /// </summary>
        public void GenerateDeployPreview(IDatabaseProject databaseProject, string snapshotPackagePath,
                                          FileInfo octopusNuSpecFile, FileInfo reportOutputFile, FileInfo deploySummaryOutputFile, string scriptFile, ReportStyle reportStyle)
        {
            // Both comparison databases go to the snapshot comparison and are disposed on every
            // exit path, including the early returns below.
            using (var targetDatabase = ComparisonFactory.CreateDatabase())
            using (var sourceDatabase = ComparisonFactory.CreateDatabase())
            {
                // The sandbox database properties serve as the deployment target, and the parsed
                // connection string supplies the server and database names used in messages and in
                // the report.
                var targetDatabaseProperties = databaseProject.SandboxDatabaseProperties;
                var properties = _connectionStringParser.ParseConnectionString(targetDatabaseProperties.ConnectionString);

                // When the target database is missing, the code logs a build warning, writes a
                // placeholder page with the same text over the report file and returns without
                // writing any deployment summary.
                if (!_databaseExistenceChecker.DatabaseExists(targetDatabaseProperties))
                {
                    var message = "Database preview report and diff report cannot be generated because the target database" +
                        $" [{properties.DatabaseName}] on [{properties.DatabaseServer}] does not exist." +
                        "See https://www.vendor.example/RR/continuous-integration";
                    _buildOutput.Warn(databaseProject.Settings.MSBuildProjectFullPath, string.Format("{0}", message));
                    // StreamWriter creates the report file or truncates an existing one, so a
                    // stale report from an earlier run is replaced.
                    using (var streamWriter = new StreamWriter(reportOutputFile.FullName))
                    {
                        streamWriter.Write(EmptyDiffReportGenerator.GenerateHtmlForEmptyDeploymentReport(message));
                    }
                    return;
                }

                // A target whose migration log table is missing from the project's configured
                // schema gets an info message instead of a warning, the same placeholder report
                // and, again, no summary.
                if (!_migrationTableInfoRetriever.DoesMigrationTableExist(targetDatabaseProperties,
                                                                          databaseProject.Settings.
                                                                              MigrationLogSchemaName))
                {
                    _buildOutput.Info("Database diff report cannot be generated because the target database has not been deployed with ReadyRoll yet.");
                    using (var streamWriter = new StreamWriter(reportOutputFile.FullName))
                    {
                        streamWriter.Write(EmptyDiffReportGenerator.GenerateHtmlForEmptyDeploymentReport("Database diff report cannot be generated because the target database has not been deployed with ReadyRoll yet."));
                    }
                    return;
                }

                _buildOutput.Info("Generating Deploy Preview Report...  (because SkipDeployPreview=False)");

                // SecurityElement.Escape replaces &, <, >, quotes and apostrophes with XML
                // entities before the values reach the summary generator, so a server name such as
                // A&B becomes A&amp;B.
                var serverDescription = SecurityElement.Escape(DatabaseStringHelpers.FormatDbServerAndName(properties.DatabaseServer, properties.DatabaseName, false));
                // Local time to the second in 24-hour form, escaped the same way, stamps the
                // summary.
                var currentTimeString = SecurityElement.Escape(string.Format("{0:yyyy-MM-dd HH:mm:ss}", DateTime.Now));

                IReadOnlyCollection<IMigration> baseline;
                IReadOnlyCollection<IMigration> migrationScripts;
                // Splits the project's scripts against the target database's state, and of the two
                // out values only the migration-script set is passed on, to the summary generator.
                _baselineStatusProvider.GetBaselineForTargetDatabase(databaseProject.Scripts, databaseProject, targetDatabaseProperties, out baseline,
                                                                     out migrationScripts);

                // Compares the snapshot package on disk with the snapshot stored for the target,
                // using compare options built with an empty pending-change list.
                var snapshotDifferences = _snapshotComparison.SnapshotPackageToStoredTargetSnapshot(targetDatabase, sourceDatabase, new FileInfo(snapshotPackagePath),
                                                                                               targetDatabaseProperties, databaseProject.Settings,
                                                                                               CompareOptionsProvider.CreateCompareOptionsForProject(databaseProject,
                                                                                                                                                     new List
                                                                                                                                                         <
                                                                                                                                                         IPendingChange
                                                                                                                                                         >()));
                // A null result means no stored snapshot could be compared, and unlike the two
                // earlier exits this path still writes the summary, carrying the warning text, to
                // the NuSpec file or the text file.
                if (snapshotDifferences == null)
                {
                    _buildOutput.Warn(databaseProject.Settings.MSBuildProjectFullPath, string.Format("{0}","No schema snapshot could be retrieved from the target database; no report will be generated until your next deployment. If you continue to see this message, then it is possible that a schema snapshot file is not being created during build. To resolve, specify the ShadowServer property in your build configuration. See https://www.vendor.example/RR/continuous-integration"));
                    using (var streamWriter = new StreamWriter(reportOutputFile.FullName))
                    {
                        streamWriter.Write(EmptyDiffReportGenerator.GenerateHtmlForEmptyDeploymentReport("No schema snapshot could be retrieved from the target database; no report will be generated until your next deployment. If you continue to see this message, then it is possible that a schema snapshot file is not being created during build. To resolve, specify the ShadowServer property in your build configuration. See https://www.vendor.example/RR/continuous-integration"));
                    }
                    GenerateOctopusReport(new StringBuilder().AppendLine("No schema snapshot could be retrieved from the target database; no report will be generated until your next deployment. If you continue to see this message, then it is possible that a schema snapshot file is not being created during build. To resolve, specify the ShadowServer property in your build configuration. See https://www.vendor.example/RR/continuous-integration"), octopusNuSpecFile, deploySummaryOutputFile);
                    return;
                }

                _buildOutput.Info(string.Format("    A report has been generated '{0}' containing a list of objects that will be affected during the deployment.", reportOutputFile.Name));
                // Logs only differences that are selected and not Identical, one line each with
                // the difference type's description, the object type and the name.
                foreach (var difference in snapshotDifferences)
                {
                    if (difference.Type == DatabaseDifferenceType.Identical || !difference.Selected)
                    {
                        continue;
                    }
                    _buildOutput.Info(string.Format("        {0} {1}: {2}", difference.Type.GetDescription(), difference.ObjectType, difference.Name));
                }

                string htmlReport;
                // Only the Interactive style receives scriptFile, and an unknown style throws
                // before any report file is written.
                switch (reportStyle)
                {
                    case ReportStyle.Simple:
                        htmlReport = _htmlReportGenerator.CreateSimpleHtmlReport(snapshotDifferences, ComparisonOptions.Default, properties);
                        break;
                    case ReportStyle.Interactive:
                        htmlReport = _htmlReportGenerator.CreateHtmlReport(snapshotDifferences, ComparisonOptions.Default, properties, scriptFile);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException("reportStyle", reportStyle, null);
                }

                // File.WriteAllText overwrites any existing report with the rendered HTML.
                File.WriteAllText(reportOutputFile.FullName, htmlReport);

                // This is a deferred LINQ filter that drops only Identical entries, so unlike the
                // log loop above it keeps unselected differences.
                var filteredDifferences = snapshotDifferences.Where(x => x.Type != DatabaseDifferenceType.Identical); //remove Identical

                // A second set of compare options, built with the single-argument overload, is
                // used only to rebuild the comparison.
                var compareOptions = CompareOptionsProvider.CreateCompareOptionsForProject(databaseProject);
                var comparison = ComparisonFactory.CreateComparison();
                // The comparison is rebuilt from the full set of differences, Identical ones
                // included, while the summary generator gets the filtered sequence.
                comparison.BuildFromDifferences(snapshotDifferences, compareOptions, true);
                var octopusReport = _octopusReportGenerator.GenerateOctopusReport(filteredDifferences, comparison, new FileInfo(databaseProject.Settings.MSBuildProjectFullPath), migrationScripts, serverDescription, currentTimeString, reportOutputFile.Name, databaseProject.Settings);
                
                // The summary is written last, after the HTML report already exists on disk.
                GenerateOctopusReport(octopusReport, octopusNuSpecFile, deploySummaryOutputFile);
            }
        }

        /// <summary>
        /// A NuSpec file takes precedence, so when one is passed the summary is appended to its
        /// release notes and deploySummaryOutputFile is ignored. Otherwise the text overwrites
        /// deploySummaryOutputFile, which must then be non-null.
        /// </summary>
        private static void GenerateOctopusReport(StringBuilder octopusReportContent, FileInfo octopusNuSpecFile, FileInfo deploySummaryOutputFile)
        {
            if (octopusNuSpecFile != null)
            {
                NuSpecFileModifier.AppendToReleaseNotes(octopusNuSpecFile, octopusReportContent);
            }
            else
            {
                File.WriteAllText(deploySummaryOutputFile.FullName, octopusReportContent.ToString());
            }
        }
    }
}
