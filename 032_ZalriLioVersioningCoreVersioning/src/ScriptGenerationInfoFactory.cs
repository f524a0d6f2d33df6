using System.Linq;
using ZalriLio.Versioning.Core.Connections.ConnectionStrategies;
using ZalriLio.Versioning.Core.VersioningProjectMigrations.ScriptGenerationStrategy;
using ZalriLio.Versioning.Engine.Api.VersioningProject;
using ZalriLio.Versioning.Engine.Core.DatabaseInteraction.Connection;
using ZalriLio.Versioning.Engine.Core.DatabaseInteraction.InternalSchema;
using ZalriLio.Versioning.Engine.Core.DatabaseInteraction.LocalDb;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.DriftCorrection;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.InternalScripts;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.Logging;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.MarkAsDeployed;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.PatchScript;

namespace ZalriLio.Versioning.Core.VersioningProjectMigrations
{
    /// <summary>
    /// Creates script generation info objects. Used to create a PatchScriptGenerationInfo, 
    /// MarkAsDeployedScriptGenerationInfo, ResyncScriptGenerationInfo and RevertScriptGenerationInfo.
    /// </summary>
    internal sealed class ScriptGenerationInfoFactory : IScriptGenerationInfoFactory
    {
        private readonly IPreambleInfoFactory<PatchScriptPreambleInfo> _artifactPreambleInfoFactory;
        private readonly IPreambleInfoFactory<InternalScriptPreambleInfo> _internalPreambleInfoFactory;
        private readonly IInternalSchemaSetupInfoFactory _internalSchemaSetupInfoFactory;
        private readonly IInternalSchemaInfoRetriever _internalSchemaInfoRetriever;
        private readonly IScriptMessageGeneratorFactory _scriptMessageGeneratorFactory;
        private readonly ILocalDbChecker _localDbChecker;
        private readonly IConnectionStringParser _connectionStringParser;

        public ScriptGenerationInfoFactory(
            IPreambleInfoFactory<PatchScriptPreambleInfo> artifactPreambleInfoFactory,
            IPreambleInfoFactory<InternalScriptPreambleInfo> internalPreambleInfoFactory,
            IInternalSchemaSetupInfoFactory internalSchemaSetupInfoFactory,
            IInternalSchemaInfoRetriever internalSchemaInfoRetriever,
            IScriptMessageGeneratorFactory scriptMessageGeneratorFactory,
            ILocalDbChecker localDbChecker,
            IConnectionStringParser connectionStringParser)
        {
            _artifactPreambleInfoFactory = artifactPreambleInfoFactory;
            _internalPreambleInfoFactory = internalPreambleInfoFactory;
            _internalSchemaSetupInfoFactory = internalSchemaSetupInfoFactory;
            _internalSchemaInfoRetriever = internalSchemaInfoRetriever;
            _scriptMessageGeneratorFactory = scriptMessageGeneratorFactory;
            _localDbChecker = localDbChecker;
            _connectionStringParser = connectionStringParser;
        }

        /// <summary>
        /// Creates a PatchScriptGenerationInfo class for a database deployment that includes baselines.
        /// </summary>
        /// <param name="connectionStrategy">The connection strategy to use for connecting to the database.</param>
        /// <param name="scripts">The database migration scripts to execute.</param>
        /// <param name="projectFolderPath">The project folder path.</param>
        /// <param name="settings">The database project settings.</param>
        public PatchScriptGenerationInfo<InternalScriptPreambleInfo> GetShadowDeploymentScriptWithBaselineGenerationInfo(
            IDatabaseConnectionStrategy connectionStrategy,
            Scripts scripts,
            string projectFolderPath,
            DatabaseProjectSettings settings)
        {
            // Baseline migrations and programmable objects go into the mark-as-deployed lists
            // instead of the deploy lists, so the shadow script records them without running them.
            var patchScriptChanges = GetPatchChangeScriptsWithBaseline(scripts);
            return GetShadowDeploymentScriptGenerationInfo(connectionStrategy, patchScriptChanges, projectFolderPath, settings);
        }

        /// <summary>
        /// Creates a PatchScriptGenerationInfo class for a database deployment that includes baselines.
        /// </summary>
        /// <param name="connectionStrategy">The connection strategy to use for connecting to the database.</param>
        /// <param name="scripts">The database migration scripts to execute.</param>
        /// <param name="projectFolderPath">The project folder path.</param>
        /// <param name="settings">The database project settings.</param>
        /// <param name="integrateWithSqlMonitor">Controls whether support for SQL Monitor should be integrated with the patch script.</param>
        public PatchScriptGenerationInfo<PatchScriptPreambleInfo> GetPatchScriptWithBaselineGenerationInfo(
            IDatabaseConnectionStrategy connectionStrategy,
            Scripts scripts,
            string projectFolderPath,
            DatabaseProjectSettings settings,
            bool integrateWithSqlMonitor)
        {
            // Same split as the shadow variant: baseline scripts are recorded as deployed and only
            // the rest are executed.
            var patchChangeScriptsWithBaseline = GetPatchChangeScriptsWithBaseline(scripts);
            return GetPatchScriptGenerationInfo(connectionStrategy, patchChangeScriptsWithBaseline, projectFolderPath, settings, integrateWithSqlMonitor);
        }

        /// <summary>
        /// Creates a PatchScriptGenerationInfo class for a database deployment that doesn't include baselines.
        /// </summary>
        /// <param name="connectionStrategy">The connection strategy to use for connecting to the database.</param>
        /// <param name="scripts">The database migration scripts to execute.</param>
        /// <param name="projectFolderPath">The project folder path.</param>
        /// <param name="settings">The database project settings.</param>
        public PatchScriptGenerationInfo<InternalScriptPreambleInfo> GetShadowDeploymentScriptGenerationInfo(
            IDatabaseConnectionStrategy connectionStrategy,
            Scripts scripts,
            string projectFolderPath,
            DatabaseProjectSettings settings)
        {
            // Every migration and programmable object is deployed, including those flagged as
            // baseline; nothing is only marked as deployed.
            var patchScriptChanges = GetPatchChangeScriptsWithoutBaseline(scripts);
            return GetShadowDeploymentScriptGenerationInfo(connectionStrategy, patchScriptChanges, projectFolderPath, settings);
        }

        /// <summary>
        /// Creates a PatchScriptGenerationInfo class for a database deployment that doesn't include baselines.
        /// </summary>
        /// <param name="connectionStrategy">The connection strategy to use for connecting to the database.</param>
        /// <param name="scripts">The database migration scripts to execute.</param>
        /// <param name="projectFolderPath">The project folder path.</param>
        /// <param name="settings">The database project settings.</param>
        /// <param name="integrateWithSqlMonitor">Controls whether support for SQL Monitor should be integrated with the patch script.</param>
        public PatchScriptGenerationInfo<PatchScriptPreambleInfo> GetPatchScriptGenerationInfo(
            IDatabaseConnectionStrategy connectionStrategy,
            Scripts scripts,
            string projectFolderPath,
            DatabaseProjectSettings settings,
            bool integrateWithSqlMonitor)
        {
            // Every script is deployed regardless of its Baseline flag, so a target that already
            // holds the baseline schema would have it run again.
            var patchScriptChanges = GetPatchChangeScriptsWithoutBaseline(scripts);
            return GetPatchScriptGenerationInfo(connectionStrategy, patchScriptChanges, projectFolderPath, settings, integrateWithSqlMonitor);
        }

        /// <summary>
        /// Creates a RevertScriptGenerationInfo class for a database revert.
        /// </summary>
        /// <param name="connectionStrategy">The connection strategy to use for connecting to the database.</param>
        /// <param name="scripts">The database migration scripts we are using to revert to a migration in the past.</param>
        /// <param name="revertSql">The SQL that will be used to do the revert. This comes from SQL Source Control.</param>
        /// <param name="projectFolderPath">The project folder path.</param>
        /// <param name="settings">The database project settings.</param>
        public RevertScriptGenerationInfo GetRevertScriptGenerationInfo(
            IDatabaseConnectionStrategy connectionStrategy,
            Scripts scripts,
            string revertSql,
            string projectFolderPath,
            DatabaseProjectSettings settings)
        {
            // Only the database name from the parsed connection string is used, and only to fill
            // the preamble's target database name.
            var connectionProperties = _connectionStringParser.ParseConnectionString(connectionStrategy.DatabaseConnectionInfo.ConnectionString);

            var internalScriptPreambleInfo = _internalPreambleInfoFactory.GetPreambleInfo(connectionStrategy, connectionProperties.DatabaseName, projectFolderPath);
            // The revert path reads existing internal schema info from the settings instead of
            // building setup info through the setup factory, unlike the patch, shadow and
            // mark-as-deployed paths.
            var internalSchemaInfo = _internalSchemaInfoRetriever.GetInternalSchemaInfo(settings);

            // The revert uses only pre-scripts, post-scripts and the last migration version from
            // the scripts; their migrations and programmable objects are not passed on, because
            // the revert SQL stands in for them.
            return RevertScriptGenerationInfo.CreateBuilder()
                .SetScriptPreambleInfo(internalScriptPreambleInfo)
                .SetInternalSetupInfo(internalSchemaInfo)
                .SetPreScripts(scripts.PreScripts)
                .SetPostScripts(scripts.PostScripts)
                .SetRevertSql(revertSql)
                .SetLastMigrationVersion(scripts.LastMigrationVersion)
                .SetSettings(settings)
                .Build();
        }

        /// <summary>
        /// Creates a ResyncScriptGenerationInfo object for a drift correction script.
        /// </summary>
        /// <param name="connectionStrategy">The connection strategy to use for connecting to the database.</param>
        /// <param name="scripts">The database migration scripts that are already deployed. This forms the upper bound of the drift corrections.</param>
        /// <param name="resyncScriptContents">The contents of the resync migration.</param>
        /// <param name="preserveScriptContents">The contents of the preserve migration.</param>
        /// <param name="projectFolderPath">The project folder path.</param>
        /// <param name="settings">The database project settings.</param>
        /// <param name="integrateWithSqlMonitor">Controls whether support for SQL Monitor should be integrated with the patch script.</param>
        public ResyncScriptGenerationInfo GetResyncScriptGenerationInfo(
            IDatabaseConnectionStrategy connectionStrategy,
            Scripts scripts,
            string resyncScriptContents,
            string preserveScriptContents,
            string projectFolderPath,
            DatabaseProjectSettings settings,
            bool integrateWithSqlMonitor)
        {
            var connectionProperties = _connectionStringParser.ParseConnectionString(connectionStrategy.DatabaseConnectionInfo.ConnectionString);

            // Drift correction uses the artifact preamble factory, as patch scripts do, not the
            // internal one used by shadow, revert and mark-as-deployed scripts.
            var preambleInfo = _artifactPreambleInfoFactory.GetPreambleInfo(connectionStrategy, connectionProperties.DatabaseName, projectFolderPath);

            // The baseline and last migration versions come from the already deployed scripts and
            // bound which changes the resync and preserve contents may correct.
            return ResyncScriptGenerationInfo.CreateBuilder()
                .SetScriptPreambleInfo(preambleInfo)
                .SetPreScripts(scripts.PreScripts)
                .SetPostScripts(scripts.PostScripts)
                .SetResyncScriptContents(resyncScriptContents)
                .SetPreserveScriptContents(preserveScriptContents)
                .SetBaselineVersion(scripts.BaselineVersion)
                .SetLastMigrationVersion(scripts.LastMigrationVersion)
                .SetSettings(settings)
                .SetIntegrateWithSqlMonitor(integrateWithSqlMonitor)
                .Build();
        }

        /// <summary>
        /// Creates a MarkAsDeployedScriptGenerationInfo object for a mark as deployed patch script.
        /// </summary>
        /// <param name="connectionStrategy">The connection strategy to use for connecting to the database.</param>
        /// <param name="changeScripts">List of migration and programmable object scripts to be marked as deployed.</param>
        /// <param name="projectFolderPath">The project folder path.</param>
        /// <param name="settings">The database project settings.</param>
        public MarkAsDeployedScriptGenerationInfo GetMarkAsDeployedScriptGenerationInfo(
            IDatabaseConnectionStrategy connectionStrategy,
            MarkAsDeployedChangeScripts changeScripts,
            string projectFolderPath,
            DatabaseProjectSettings settings)
        {
            var connectionProperties = _connectionStringParser.ParseConnectionString(connectionStrategy.DatabaseConnectionInfo.ConnectionString);
            var scriptPreambleInfo = _internalPreambleInfoFactory.GetPreambleInfo(connectionStrategy, connectionProperties.DatabaseName, projectFolderPath);
            // The LocalDB flag is always false here, so a mark-as-deployed script never gets the
            // LocalDB-specific internal schema setup.
            var internalSchemaSetupInfo = _internalSchemaSetupInfoFactory.Create(connectionStrategy, settings, false);

            return MarkAsDeployedScriptGenerationInfo.CreateBuilder()
                .SetScriptPreambleInfo(scriptPreambleInfo)
                .SetChangeScripts(changeScripts)
                .SetInternalSchemaSetupInfo(internalSchemaSetupInfo)
                .SetSettings(settings)
                .Build();
        }

        /// <summary>
        /// Creates a PatchScriptGenerationInfo class for a shadow database deployment.
        /// </summary>
        /// <param name="connectionStrategy">The connection strategy to use for connecting to the database.</param>
        /// <param name="patchChangeScripts">The change scripts to be used by the patch script.</param>
        /// <param name="projectFolderPath">The project folder path.</param>
        /// <param name="settings">The database project settings.</param>
        private PatchScriptGenerationInfo<InternalScriptPreambleInfo> GetShadowDeploymentScriptGenerationInfo(
            IDatabaseConnectionStrategy connectionStrategy,
            PatchChangeScripts patchChangeScripts,
            string projectFolderPath,
            DatabaseProjectSettings settings)
        {
            var connectionProperties = _connectionStringParser.ParseConnectionString(connectionStrategy.DatabaseConnectionInfo.ConnectionString);
            var scriptPreambleInfo = _internalPreambleInfoFactory.GetPreambleInfo(connectionStrategy, connectionProperties.DatabaseName, projectFolderPath);
            // Messages are generated from the split change scripts, so they reflect which items
            // are deployed and which are only marked.
            var scriptMessages = _scriptMessageGeneratorFactory.GetScriptMessageGenerator(settings).GetOutputMessages(patchChangeScripts);
            // Shadow scripts test for a local instance whatever the build host, unlike the patch
            // path, which also requires a Visual Studio build.
            var isLocalDb = _localDbChecker.IsLocalInstance(connectionProperties.DatabaseServer);
            var internalSchemaSetupInfo = _internalSchemaSetupInfoFactory.Create(connectionStrategy, settings, isLocalDb);

            return PatchScriptGenerationInfo<InternalScriptPreambleInfo>.CreateBuilder()
                .SetScriptPreambleInfo(scriptPreambleInfo)
                .SetPatchChangeScripts(patchChangeScripts)
                .SetScriptMessages(scriptMessages)
                .SetInternalSchemaSetupInfo(internalSchemaSetupInfo)
                .SetSettings(settings)
                .Build();
        }

        /// <summary>
        /// Creates a PatchScriptGenerationInfo class for a database deployment.
        /// </summary>
        /// <param name="connectionStrategy">The connection strategy to use for connecting to the database.</param>
        /// <param name="patchChangeScripts">The change scripts to be used by the patch script.</param>
        /// <param name="projectFolderPath">The project folder path.</param>
        /// <param name="settings">The database project settings.</param>
        /// <param name="integrateWithSqlMonitor">Controls whether support for SQL Monitor should be integrated with the patch script.</param>
        private PatchScriptGenerationInfo<PatchScriptPreambleInfo> GetPatchScriptGenerationInfo(
            IDatabaseConnectionStrategy connectionStrategy,
            PatchChangeScripts patchChangeScripts,
            string projectFolderPath,
            DatabaseProjectSettings settings,
            bool integrateWithSqlMonitor)
        {
            var connectionProperties = _connectionStringParser.ParseConnectionString(connectionStrategy.DatabaseConnectionInfo.ConnectionString);
            var scriptPreambleInfo = _artifactPreambleInfoFactory.GetPreambleInfo(connectionStrategy, connectionProperties.DatabaseName, projectFolderPath);
            var scriptMessages = _scriptMessageGeneratorFactory.GetScriptMessageGenerator(settings).GetOutputMessages(patchChangeScripts);
            // A local server counts as LocalDB only when building inside Visual Studio; elsewhere
            // the check is skipped and the flag stays false.
            var isLocalDb = settings.BuildingInsideVisualStudio && _localDbChecker.IsLocalInstance(connectionProperties.DatabaseServer);
            var internalSchemaSetupInfo = _internalSchemaSetupInfoFactory.Create(connectionStrategy, settings, isLocalDb);

            return PatchScriptGenerationInfo<PatchScriptPreambleInfo>.CreateBuilder()
                .SetScriptPreambleInfo(scriptPreambleInfo)
                .SetPatchChangeScripts(patchChangeScripts)
                .SetScriptMessages(scriptMessages)
                .SetInternalSchemaSetupInfo(internalSchemaSetupInfo)
                .SetSettings(settings)
                .SetIntegrateWithSqlMonitor(integrateWithSqlMonitor)
                .Build();
        }

        /// <summary>
        /// Gets PatchChangeScripts including baseline scripts.
        /// </summary>
        /// <param name="scripts">The database migration scripts to deploy.</param>
        /// <returns>The change scripts, with baseline migrations and programmable objects marked as deployed and the rest to be deployed.</returns>
        private static PatchChangeScripts GetPatchChangeScriptsWithBaseline(Scripts scripts)
        {
            var builder = PatchChangeScripts.CreateBuilder();

            // The two Where filters on each collection are exact complements, so every item lands
            // in exactly one list, either mark-as-deployed or deploy.
            return builder.SetPreScripts(scripts.PreScripts)
                .SetPostScripts(scripts.PostScripts)
                .SetMigrationsToMarkAsDeployed(scripts.Migrations.Where(x => x.Baseline))
                .SetProgrammableObjectsToMarkAsDeployed(scripts.ProgrammableObjects.Where(x => x.Baseline))
                .SetMigrationsToDeploy(scripts.Migrations.Where(x => !x.Baseline))
                .SetProgrammableObjectsToDeploy(scripts.ProgrammableObjects.Where(x => !x.Baseline))
                .SetBaselineVersion(scripts.BaselineVersion)
                .SetLastMigrationVersion(scripts.LastMigrationVersion)
                .Build();
        }

        /// <summary>
        /// Gets PatchChangeScripts without baselines.
        /// </summary>
        /// <param name="scripts">The database migration scripts to deploy.</param>
        private static PatchChangeScripts GetPatchChangeScriptsWithoutBaseline(Scripts scripts)
        {
            var builder = PatchChangeScripts.CreateBuilder();

            return builder.SetPreScripts(scripts.PreScripts)
                .SetPostScripts(scripts.PostScripts)
                .SetMigrationsToDeploy(scripts.Migrations)
                .SetProgrammableObjectsToDeploy(scripts.ProgrammableObjects)
                .SetBaselineVersion(scripts.BaselineVersion)
                .SetLastMigrationVersion(scripts.LastMigrationVersion)
                .Build();
        }
    }
}
