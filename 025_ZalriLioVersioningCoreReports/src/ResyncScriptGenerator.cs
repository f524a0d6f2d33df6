/*
 * Turns a filtered set of database differences into a drift-correction script file and reports on
 * it through build output. GenerateResyncScript builds two comparisons from the same differences:
 * a resync one with the green cone applied and a preserve one with existence checks forced on,
 * restoring the project's setting afterwards. Both scripts are stripped of their context-reset
 * header and validated, then combined with the project and connection into generation info that
 * the engine generator writes to the output file, using its Azure path when the connection
 * strategy says so. Finally it logs info messages and, for selected table changes that carry
 * comparison warnings, either raises a build warning or throws.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using log4net;
using ZalriLio.Versioning.Core.Connections.ConnectionStrategies;
using ZalriLio.Versioning.Core.DatabaseRefresh;
using ZalriLio.Versioning.Core.SqlCompare;
using ZalriLio.Versioning.Core.VersioningProject;
using ZalriLio.Versioning.Core.VersioningProjectMigrations;
using ZalriLio.Versioning.Core.VersioningProjectSqlCompare;
using ZalriLio.Versioning.Engine.Api;
using ZalriLio.Versioning.Engine.Api.Exceptions;
using ZalriLio.Versioning.Engine.Api.VersioningProject;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.DriftCorrection;
using ZalriLio.Versioning.Engine.Core.Filesystem.Metadata;
using ZalriLio.Versioning.Engine.Core.TransactSqlValidation.ChangeScriptValidation;
using ZalriLio.Versioning.Engine.Core.TransactSqlValidation.SqlCompare;
using ReadyRoll.Comparison;
using ReadyRoll.Comparison.Facade;

namespace ZalriLio.Versioning.Core.Reports
{
    public class ResyncScriptGenerator : IResyncScriptGenerator
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof (ResyncScriptGenerator));
        private readonly IScriptGenerationInfoFactory _scriptGenerationInfoFactory;
        private readonly IBuildOutput _buildOutput;
        private readonly IAdHocScriptValidator _scriptValidator;
        /// <summary>
        /// Engine-level generator with the same interface name as this class's own; it does the
        /// actual writing of the final script to the stream.
        /// </summary>
        private readonly ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.DriftCorrection.IResyncScriptGenerator _resyncScriptGenerator;
        private readonly IPatchScriptStreamWriterFactory _patchScriptStreamWriterFactory;
        private readonly IContextResetHeaderRemover _contextResetHeaderRemover;
        private readonly ISqlAwareMigrationMetadataGenerator _migrationMetadataGenerator;

        public ResyncScriptGenerator(IAdHocScriptValidator scriptValidator, ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.DriftCorrection.IResyncScriptGenerator resyncScriptGenerator, IBuildOutput buildOutput, IScriptGenerationInfoFactory scriptGenerationInfoFactory, IPatchScriptStreamWriterFactory patchScriptStreamWriterFactory, IContextResetHeaderRemover contextResetHeaderRemover, ISqlAwareMigrationMetadataGenerator migrationMetadataGenerator)
        {
            _scriptValidator = scriptValidator;
            _resyncScriptGenerator = resyncScriptGenerator;
            _buildOutput = buildOutput;
            _scriptGenerationInfoFactory = scriptGenerationInfoFactory;
            _patchScriptStreamWriterFactory = patchScriptStreamWriterFactory;
            _contextResetHeaderRemover = contextResetHeaderRemover;
            _migrationMetadataGenerator = migrationMetadataGenerator;
        }

        /// <summary>
        /// Generates a script which changes the target database based on <see cref="IDatabaseDifferences"/>
        /// </summary>
        public void GenerateResyncScript(IDatabaseDifferences filteredDatabaseDifferences,
            IDatabaseProject databaseProject, IDatabaseConnectionStrategy connectionStrategy,
            FileInfo outputFile, bool integrateWithSqlMonitor)
        {
            // Two separate comparisons are needed because one set of options cannot both apply the
            // green cone and include existence checks.
            var resyncComparison = ComparisonFactory.CreateComparison();                      
            var preserveComparison = ComparisonFactory.CreateComparison();

            ReadyRoll.Comparison.IComparisonOptions resyncOptions = CompareOptionsProvider.CreateCompareOptionsForProject(databaseProject);
            resyncComparison.BuildFromDifferences(filteredDatabaseDifferences, resyncOptions, applyGreenCone: true);

            // Greening/mocking does not support existence checks, so building a second comparison with them enabled to apply them to the remaining steps.
            var initialIncludeExistenceChecksValue = databaseProject.Settings.SyncOptionIncludeExistenceChecks;
            // The flag is changed on the project's shared settings object, so the finally block
            // restores the caller's value even when building throws; without it later users of the
            // project would silently get existence checks.
            try
            {
                databaseProject.Settings.SyncOptionIncludeExistenceChecks = true;
                ReadyRoll.Comparison.IComparisonOptions preserveOptions = CompareOptionsProvider.CreateCompareOptionsForProject(databaseProject);
                preserveComparison.BuildFromDifferences(filteredDatabaseDifferences, preserveOptions, applyGreenCone: false);
            }
            finally
            {
                databaseProject.Settings.SyncOptionIncludeExistenceChecks = initialIncludeExistenceChecksValue;
            }

            CompareMessageLogger.LogCompareMessages(resyncComparison);
            CompareMessageLogger.LogCompareMessages(preserveComparison);

            // The stream is passed as a factory so the remover opens and reads it itself,
            // returning the SQL without the context-reset header.
            var resyncSql = _contextResetHeaderRemover
                .ReadStreamWithoutContextReset(() => resyncComparison.ExecutionBlock.GetStream());           
            _scriptValidator.Validate(resyncSql, databaseProject.SqlDsp, "resync");

            var preserveSql = _contextResetHeaderRemover
                .ReadStreamWithoutContextReset(() => preserveComparison.ExecutionBlock.GetStream());
            // Only the validated copy carries the migration header; the unheaded preserveSql is
            // what goes into the generation info below.
            var preserveSqlWithHeader = AddMigrationHeadertoScript(preserveSql, databaseProject.Settings);
            _scriptValidator.Validate(preserveSqlWithHeader, databaseProject.SqlDsp, "preserve");

            var resyncScriptGenerationInfo = _scriptGenerationInfoFactory.GetResyncScriptGenerationInfo(
                connectionStrategy, databaseProject.Scripts, resyncSql, preserveSql, 
                databaseProject.ProjectRootFolder.FullName, databaseProject.Settings,
                integrateWithSqlMonitor);

            // The writer factory gets a full file path, so a missing folder is created first to
            // let it open the file.
            if (!outputFile.Directory.Exists)
                outputFile.Directory.Create();

            // Disposing the writer at the end of this block completes the file before any messages
            // that point users to it are emitted.
            using (var outputStreamWriter = _patchScriptStreamWriterFactory.CreatePatchScriptStreamWriter(outputFile.FullName))
            {
                Log.Debug($"Generating Sql Fragment '{outputFile.FullName}'...");

                
                if(connectionStrategy.IsAzure)
                {
                    _resyncScriptGenerator.GenerateScriptForAzure(outputStreamWriter, resyncScriptGenerationInfo);
                }
                else
                {
                    _resyncScriptGenerator.GenerateScript(outputStreamWriter, resyncScriptGenerationInfo);
                }

                Log.Debug("Done.");
            }

            // Starts empty; DisplayResyncMessages fills it with its own header and footer text.
            var stb = new StringBuilder();         

            DisplayResyncMessages(databaseProject, stb, outputFile);
            
            // Only differences still marked Selected count, so a deselected table with warnings
            // never triggers the data-loss check.
            var dataLossObjectNames = filteredDatabaseDifferences
                .Where(x => MayCauseDataLoss(resyncComparison, x) && x.Selected)
                .Select(x => x.Name)
                .ToList();
            // May throw a FileException after the script has already been written, when the
            // project blocks data loss.
            DisplayDataLossMessages(databaseProject, dataLossObjectNames, outputFile);
        }

        /// <summary>
        /// A fresh Guid is used on each call, so the header differs between runs; the result is
        /// header, newline, then the preserve SQL.
        /// </summary>
        private string AddMigrationHeadertoScript(string preserveSql, DatabaseProjectSettings settings)
        {
            var metadata = new MigrationMetadata(Guid.NewGuid(), settings.DefaultTransactionHandlingMode, null, false);
            return _migrationMetadataGenerator.GenerateMigrationHeader(metadata, settings) + Environment.NewLine +
                   preserveSql;
        }

        /// <summary>
        /// Warnings for both sides of the difference are merged; only tables count, so a view with
        /// warnings returns false while a table with a single warning on its second object returns
        /// true.
        /// </summary>
        private static bool MayCauseDataLoss(IComparison comparison, IDatabaseDifference item)
        {
            var warnings = comparison.GetWarnings(item.ObjectIn1)
                .Union(comparison.GetWarnings(item.ObjectIn2));

            return item.ObjectType == DatabaseObjectType.Table &&
                   warnings.Any();
        }
                
        private void DisplayDataLossMessages(IDatabaseProject databaseProject, IReadOnlyCollection<string> dataLossObjectNames, FileInfo patchRevertFile)
        {
            // With no affected tables nothing is reported, neither warning nor exception.
            if (!dataLossObjectNames.Any())
                return;

            var sbDataLossObjects = new StringBuilder();
            // Each name gets a leading ", " and TrimStart then drops the first comma: ["Orders",
            // "Items"] becomes ", Orders, Items" and then " Orders, Items".
            foreach (var objectName in dataLossObjectNames)
            {
                sbDataLossObjects.Append($", {objectName}");
            }

            var dataLossMessage =
                $"Changes have been detected that could result in data loss for the following table object(s): {sbDataLossObjects.ToString().TrimStart(',')}.";

            //Data loss detected but DriftOptionBlockDataLoss set to True.
            //Throw an EXCEPTION.
            if (databaseProject.Settings.DriftOptionBlockDataLoss)
            {
                // Shortens the script path for the message by removing the project path from it.
                var reportSubPath = GetSubPath(patchRevertFile.FullName, databaseProject.Settings.MSBuildProjectFullPath);

                throw new FileException($"Drift analysis: These changes will NOT be applied because DriftOptionBlockDataLoss=True (see '{reportSubPath}' for details). {dataLossMessage}", databaseProject.Settings.MSBuildProjectFullPath);
            }

            //Data loss detected but DriftOptionBlockDataLoss set to False.
            //Do not revert the drift correction script. Allow re-sync execution to continue
            //and display the warning with execution results.
            _buildOutput.Warn(databaseProject.Settings.MSBuildProjectFullPath, $"Drift analysis: Execution of the re-sync script will be allowed because DriftOptionBlockDataLoss=False. {dataLossMessage}");
        }

        /// <summary>
        /// The header is inserted at index 0 so it comes before anything already in the builder,
        /// and the footer is appended after it; all of it goes out as one info message.
        /// </summary>
        private void DisplayResyncMessages(IDatabaseProject databaseProject, StringBuilder stb, FileInfo patchRevertFile)
        {            
            stb.Insert(0, $"    \"{patchRevertFile.Name}\" has been generated to synchronize the target database from source control (Project -> Database), and contains changes to the following schema object(s):");
            stb.Append($"\r\n    If you would like to import the objects into source control instead (Database -> Project), see the NEW INCREMENTAL MIGRATION SCRIPT section in the footer of \"{patchRevertFile.Name}\".\r\n");
            stb.Append("\r\n\r\n");
            _buildOutput.Info(stb.ToString());

            // When resync on build is off, a second info message says the script has not been run
            // and how to run it.
            if(!databaseProject.Settings.DBReSyncOnBuild)
            {
                _buildOutput.Info("**The drift-correction script has not yet been deployed. Specify DBReSyncOnBuild=True if you would like to execute this script upon successful build. Alternately, if you'd like to execute the script in a separate build step, call the ReSync target instead.\r\n");
            }            
        }

        /// <summary>
        /// Removes every occurrence of basePath, not only a prefix, then leading separators: with
        /// '/' as separator, base "/a/b" and file "/a/b/out/x.sql" give "out/x.sql"; if basePath is
        /// absent the path comes back unchanged apart from leading separators.
        /// </summary>
        private static string GetSubPath(string filePath, string basePath)
        {
            return filePath.Replace(basePath, string.Empty).TrimStart(Path.DirectorySeparatorChar);
        }

        
    }
}
