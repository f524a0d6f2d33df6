/*
 * Marks a set of migration and programmable-object scripts in a target database, either as
 * imported or as not deployed. Both methods follow the same steps: create a connection strategy
 * for the existing database, build the generation info, have the generator write a SQLCMD script
 * into a StringWriter (the Azure variant when the strategy reports Azure), then run that script
 * through the SqlCmd executor. The two methods differ only in which generator methods they call.
 */
using ZalriLio.Versioning.Core.Connections;
using ZalriLio.Versioning.Core.Connections.ConnectionStrategies;
using ZalriLio.Versioning.Core.SqlCommandExecution;
using ZalriLio.Versioning.Core.SqlCommandExecution.Logging;
using ZalriLio.Versioning.Core.VersioningProjectMigrations;
using ZalriLio.Versioning.Engine.Api.VersioningProject;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.MarkAsDeployed;
using System.IO;
using System.Threading;

namespace ZalriLio.Versioning.Core.DatabaseSync
{
    internal sealed class MarkAsDeployedService : IMarkAsDeployedService
    {
        private readonly ISqlCmdExecutor _sqlCmdExecutor;
        private readonly IMarkAsDeployedScriptGenerator _markAsDeployedScriptGenerator;
        private readonly IScriptGenerationInfoFactory _scriptGenerationInfoFactory;
        private readonly IDatabaseConnectionStrategyFactory _databaseConnectionStrategyFactory;
        private readonly ISqlCmdLoggingStrategy _sqlCmdLoggingStrategy;

        public MarkAsDeployedService(
            ISqlCmdExecutor sqlCmdExecutor,
            IMarkAsDeployedScriptGenerator markAsDeployedScriptGenerator,
            IScriptGenerationInfoFactory scriptGenerationInfoFactory,
            IDatabaseConnectionStrategyFactory databaseConnectionStrategyFactory,
            ISqlCmdLoggingStrategy sqlCmdLoggingStrategy)
        {
            _sqlCmdExecutor = sqlCmdExecutor;
            _markAsDeployedScriptGenerator = markAsDeployedScriptGenerator;
            _scriptGenerationInfoFactory = scriptGenerationInfoFactory;
            _databaseConnectionStrategyFactory = databaseConnectionStrategyFactory;
            _sqlCmdLoggingStrategy = sqlCmdLoggingStrategy;
        }

        /// <summary>
        /// Builds the mark-as-imported script for the given scripts and project folder, then runs
        /// it on the same connection.
        /// </summary>
        public void MarkAsImported(DatabaseConnectionInfo connection, MarkAsDeployedChangeScripts changeScripts, string projectFolderPath, DatabaseProjectSettings settings)
        {
            var dbConnectionStrategy = _databaseConnectionStrategyFactory.CreateExistent(connection);
            MarkAsDeployedScriptGenerationInfo generationInfo = _scriptGenerationInfoFactory
                .GetMarkAsDeployedScriptGenerationInfo(dbConnectionStrategy, changeScripts, projectFolderPath, settings);

            using (var stringWriter = new StringWriter())
            {
                // Azure databases get a separately generated script; every other database uses the
                // standard one.
                if (dbConnectionStrategy.IsAzure)
                {
                    _markAsDeployedScriptGenerator.GenerateMarkAsImportedScriptForAzure(stringWriter, generationInfo);
                }
                else
                {
                    _markAsDeployedScriptGenerator.GenerateMarkAsImportedScript(stringWriter, generationInfo);
                }

                // CancellationToken.None means this execution cannot be cancelled once it starts.
                // The project folder path is passed to the executor along with the script text.
                _sqlCmdExecutor.ExecuteSqlCmdScript(connection, projectFolderPath, stringWriter.ToString(), CancellationToken.None, _sqlCmdLoggingStrategy);
            }
        }

        /// <summary>
        /// Same flow as MarkAsImported, but it generates and runs the mark-as-not-deployed script
        /// instead.
        /// </summary>
        public void MarkAsNotDeployed(DatabaseConnectionInfo connection, MarkAsDeployedChangeScripts changeScripts, string projectFolderPath, DatabaseProjectSettings settings)
        {
            var dbConnectionStrategy = _databaseConnectionStrategyFactory.CreateExistent(connection);
            var generationInfo = _scriptGenerationInfoFactory
                .GetMarkAsDeployedScriptGenerationInfo(dbConnectionStrategy, changeScripts, projectFolderPath, settings);

            using (var stringWriter = new StringWriter())
            {
                if (dbConnectionStrategy.IsAzure)
                {
                    _markAsDeployedScriptGenerator.GenerateMarkAsNotDeployedScriptForAzure(stringWriter, generationInfo);
                }
                else
                {
                    _markAsDeployedScriptGenerator.GenerateMarkAsNotDeployedScript(stringWriter, generationInfo);
                }

                _sqlCmdExecutor.ExecuteSqlCmdScript(connection, projectFolderPath, stringWriter.ToString(), CancellationToken.None, _sqlCmdLoggingStrategy);
            }
        }
    }
}
