/*
 * Writes the build-log lines that come before a patch script is generated. The lines cover the
 * pending-changes message, a notice when the target database does not exist yet, an optional note
 * about the migration log table, a listing of each script, a hint about undeployed migrations, and
 * the output path. The public method calls the private helpers in a fixed order, so the log always
 * reads in that sequence. AnyScripts gates both the listing and the undeployed hint. It looks only
 * at the mark-as-deployed and deploy collections, so pre- and post-scripts on their own produce
 * neither.
 */
using System.Linq;
using ZalriLio.Versioning.Core.Connections;
using ZalriLio.Versioning.Engine.Api;
using ZalriLio.Versioning.Engine.Api.VersioningProject;
using ZalriLio.Versioning.Engine.Core.DatabaseInteraction.Connection;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.PatchScript;

namespace ZalriLio.Versioning.Core.DatabaseRefresh
{
    internal sealed class GeneratePatchScriptLogMessageWriter : IGeneratePatchScriptLogMessageWriter
    {
        /// <summary>
        /// Sink for every message; most go out at Info level, and only the migration log table note
        /// uses Detailed.
        /// </summary>
        private readonly IBuildOutput _buildOutput;
        private readonly IDatabaseExistenceChecker _databaseExistenceChecker;
        private readonly IConnectionStringParser _connectionStringParser;

        public GeneratePatchScriptLogMessageWriter(IDatabaseExistenceChecker databaseExistenceChecker,
            IConnectionStringParser connectionStringParser, IBuildOutput buildOutput)
        {
            _databaseExistenceChecker = databaseExistenceChecker;
            _connectionStringParser = connectionStringParser;
            _buildOutput = buildOutput;
        }

        /// <summary>
        /// Write a heap of important messages for the user.
        /// </summary>
        public void WriteLogMessagesForPatchScriptGeneration(
            PatchScriptGenerationInfo<PatchScriptPreambleInfo> scriptGenerationInfo,
            DatabaseConnectionInfo targetConnection, string outputFileFullPath)
        {
            // The pending-changes text is written first and unconditionally, before any condition
            // is checked.
            _buildOutput.Info(scriptGenerationInfo.ScriptMessages.Pending);
            LogDatabaseWillBeCreatedMessage(targetConnection);
            LogIncludeMigrationLogDeploymentMessage(scriptGenerationInfo);
            LogMigrationMessages(scriptGenerationInfo.ChangeScripts);
            LogMigrationsNotYetDeployedMessage(scriptGenerationInfo, targetConnection);
            LogGeneratingMessage(outputFileFullPath);
        }

        private void LogDatabaseWillBeCreatedMessage(DatabaseConnectionInfo targetConnection)
        {
            // The connection string is parsed only to get the database name for the notice, and it
            // is parsed even when the database exists and nothing is written.
            var connStringBuilder = _connectionStringParser.ParseConnectionString(targetConnection.ConnectionString);
            string dbName = connStringBuilder.DatabaseName;
            // A missing target database means the generated script will create it, so the user is
            // told which database that is.
            if (!_databaseExistenceChecker.DatabaseExists(targetConnection))
            {
                _buildOutput.Info(string.Format("\r\n**The [{0}] database will be created when the generated script is executed**", dbName));
            }
        }

        private void LogIncludeMigrationLogDeploymentMessage(PatchScriptGenerationInfo<PatchScriptPreambleInfo> scriptGenerationInfo)
        {
            // Written only when the internal schema setup asks for the migration log table; the
            // table name is fixed and only the schema comes from settings, so a schema of ops
            // would give [ops].[__MigrationLog].
            if (scriptGenerationInfo.InternalSchemaSetupInfo.CreateMigrationLogTable)
                _buildOutput.Detailed(string.Format("\r\nIncluding the [{0}].[{1}] table script...", scriptGenerationInfo.Settings.MigrationLogSchemaName, "__MigrationLog"));
        }

        private void LogMigrationsNotYetDeployedMessage(PatchScriptGenerationInfo<PatchScriptPreambleInfo> scriptGenerationInfo,
            DatabaseConnectionInfo targetConnection)
        {
            var settings = scriptGenerationInfo.Settings;

            var notDeployOnBuild = !settings.DBDeployOnBuild;
            var deployOnlyOnNewBuild = settings.DBDeployOnNewDatabaseBuild;

            // The hint needs all three parts to hold: some scripts to deploy or mark,
            // DBDeployOnBuild off, and either DBDeployOnNewDatabaseBuild off or the database
            // already existing; with DBDeployOnBuild false, DBDeployOnNewDatabaseBuild true and no
            // database, the last part is false and nothing is written.
            if (AnyScripts(scriptGenerationInfo.ChangeScripts) && notDeployOnBuild && (!deployOnlyOnNewBuild || _databaseExistenceChecker.DatabaseExists(targetConnection)))
            {
                _buildOutput.Info("\r\n**These migrations have not yet been deployed. " +
                                    "If building inside Visual Studio, start your solution or click the Deploy button in the RenbeDor tool-window. " +
                                    "For command line builds, pass in the DBDeployOnBuild=True property to execute these changes upon a successful build, " +
                                    "or call the Deploy target as a separate step.");
            }
        }

        private void LogGeneratingMessage(string outputFileFullPath)
        {
            _buildOutput.Info("\r\nGenerating \"" + outputFileFullPath  + "\"...");
        }

        private void LogMigrationMessages(PatchChangeScripts patchChangeScripts)
        {
            // Returns before the blank lines when there is nothing to deploy or mark, so a set
            // holding only pre- or post-scripts is not listed at all.
            if (!AnyScripts(patchChangeScripts))
            {
                return;
            }

            // Blank lines bracket the listing, which runs in this order: pre-scripts, marked
            // migrations, marked programmable objects, deployed migrations, deployed programmable
            // objects, then post-scripts.
            _buildOutput.Info("\r\n");
            foreach (var preScript in patchChangeScripts.PreScripts)
            {
                _buildOutput.Info(string.Format("  (Pre-Script) {0}", preScript.DisplayName));
            }
            foreach (var migration in patchChangeScripts.MigrationsToMarkAsDeployed)
            {
                _buildOutput.Info(string.Format("  (Mark as Deployed) {0}", migration.DisplayName));
            }
            foreach (var migration in patchChangeScripts.ProgrammableObjectsToMarkAsDeployed)
            {
                _buildOutput.Info(string.Format("  (Mark as Deployed) {0}", migration.DisplayName));
            }
            foreach (var migration in patchChangeScripts.MigrationsToDeploy)
            {
                _buildOutput.Info(string.Format("  (Deploy) {0}", migration.DisplayName));
            }
            foreach (var migration in patchChangeScripts.ProgrammableObjectsToDeploy)
            {
                _buildOutput.Info(string.Format("  (Deploy) {0}", migration.DisplayName));
            }
            foreach (var postScript in patchChangeScripts.PostScripts)
            {
                _buildOutput.Info(string.Format("  (Post-Script) {0}", postScript.DisplayName));
            }
            _buildOutput.Info("\r\n");
        }

        private static bool AnyScripts(PatchChangeScripts patchChangeScripts)
        {
            // Short-circuits on the first non-empty collection; PreScripts and PostScripts are
            // never consulted.
            return patchChangeScripts.MigrationsToMarkAsDeployed.Any()
                   || patchChangeScripts.ProgrammableObjectsToMarkAsDeployed.Any()
                   || patchChangeScripts.MigrationsToDeploy.Any()
                   || patchChangeScripts.ProgrammableObjectsToDeploy.Any();
        }
    }
}
