/*
 * Declares the contracts for the report and script generators that the container module registers,
 * plus the choice between a simple and an interactive report style.
 */
using System.Collections.Generic;
using System.Text;
using ZalriLio.Versioning.Core.Connections.ConnectionStrategies;
using ZalriLio.Versioning.Core.VersioningProject;
using ZalriLio.Versioning.Engine.Api.VersioningProject;
using ZalriLio.Versioning.Engine.Core.DatabaseInteraction.Connection;
using ReadyRoll.Comparison;
using System.IO;

namespace ZalriLio.Versioning.Core.Reports
{
    public enum ReportStyle
    {
        Simple,
        Interactive
    }

    /// <summary>
    /// The report style and the SQL Monitor flag are passed straight through by callers, so each
    /// implementation decides what they change in the output.
    /// </summary>
    public interface IDriftAnalysisReportGenerator
    {
        string PerformDriftAnalysis(IDatabaseProject databaseProject,
            IDatabaseConnectionStrategy connectionStrategy, FileInfo outputFile, ReportStyle reportStyle, bool integrateWithSqlMonitor);
    }

    public interface IHtmlReportGenerator
    {
        /// <summary>
        /// Differs from the simple variant only by also taking the full path of a script file,
        /// which the simple report does without.
        /// </summary>
        string CreateHtmlReport(IDatabaseDifferences obDatabaseDifferences, IComparisonOptions enOptions, ConnectionStringProperties connectionStringProperties, string scriptFileFullPath);
        string CreateSimpleHtmlReport(IDatabaseDifferences obDatabaseDifferences, IComparisonOptions enOptions, ConnectionStringProperties connectionStringProperties);
    }

    public interface IOctopusReportGenerator
    {
        /// <summary>
        /// Returns a StringBuilder rather than a string, so the caller can append to the report
        /// before writing it out.
        /// </summary>
        StringBuilder GenerateOctopusReport(IEnumerable<IDatabaseDifference> databaseDifferences, IComparison comparison, FileInfo projectFile, IEnumerable<IMigration> unappliedMigrations, string targetServerDatabaseFormatted, string dateTimeFormatted, string diffReportFilename, DatabaseProjectSettings databaseProjectSettings);
    }

    public interface IResyncScriptGenerator
    {
        /// <summary>
        /// Returns nothing; the result is the script written to outputFile, so callers must read
        /// that file to use it.
        /// </summary>
        void GenerateResyncScript(IDatabaseDifferences filteredDatabaseDifferences,
            IDatabaseProject databaseProject, IDatabaseConnectionStrategy connectionStrategy,
            FileInfo outputFile, bool integrateWithSqlMonitor);
    }
}
