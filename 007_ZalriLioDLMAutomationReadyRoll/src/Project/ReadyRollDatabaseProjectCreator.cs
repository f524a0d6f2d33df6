/*
 * Turns a project file in a temporary folder into the engine's database project model. It resolves
 * the project provider from a short-lived engine and loads the file through
 * IProjectInstanceProvider. It then derives a catalog-less connection string and passes both
 * connection strings, the folder path and the instance to the provider. Any exception inside the
 * try becomes a ProjectCanNotBeRead TerminatingException that carries the project path and the
 * original message.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using Microsoft.Build.Execution;
using ZalriLio.DLMAutomation.Shared.Errors;
using ZalriLio.DLMAutomation.Shared.OS.Temp;
using ZalriLio.Versioning.Core.Connections;
using ZalriLio.Versioning.Core.VersioningProject;

namespace ZalriLio.DLMAutomation.ReadyRoll.Project
{
    internal class ReadyRollDatabaseProjectCreator : IReadyRollDatabaseProjectCreator
    {
        private readonly IProjectInstanceProvider _projectInstanceProvider;
        private readonly Func<IReadyRollEngine> _readyRollLifetimeScopeFactory;

        public ReadyRollDatabaseProjectCreator(IProjectInstanceProvider projectInstanceProvider, Func<IReadyRollEngine> readyRollLifetimeScopeFactory)
        {
            _projectInstanceProvider = projectInstanceProvider;
            _readyRollLifetimeScopeFactory = readyRollLifetimeScopeFactory;
        }

        public IDatabaseProject CreateDatabaseProject(ITemporaryFolder temporaryFolder, string sqlProjFileName, string connectionString)
        {
            // The engine is disposed when this method returns, including on the error path.
            using (var readyRollEngine = _readyRollLifetimeScopeFactory.Invoke())
            {
                var databaseProjectProvider = readyRollEngine.GetDatabaseProjectProvider();
                // sqlProjFileName is taken relative to the temporary folder, e.g. "Db.sqlproj"
                // under folder T gives T/Db.sqlproj.
                var databaseProjPath = Path.Combine(temporaryFolder.FullPath, sqlProjFileName);
                var projectFolder = temporaryFolder.FullPath;
                try
                {
                    var projectInstance = _projectInstanceProvider.CreateProjectInstance(databaseProjPath);
                    // Server and credentials are kept; only the catalog is blanked.
                    var connectionBuilder = new SqlConnectionStringBuilder(connectionString) { InitialCatalog = ""}; // Use "" as we want to create the db
                    // The unchanged string and the catalog-less one are both handed on, in that
                    // order.
                    var connectionInfo = new DatabaseConnectionInfo(connectionString, connectionBuilder.ConnectionString);

                    return databaseProjectProvider.CreateDatabaseProject(projectFolder, connectionInfo, null, projectInstance);
                }
                catch (Exception e)
                {
                    // The original exception is kept as the inner exception. The project path
                    // fills two arguments, followed by the message text.
                    throw TerminatingException.New(CoreErrors.ProjectCanNotBeRead, e, databaseProjPath, databaseProjPath, e.Message);
                }
            }
        }
    }
}
