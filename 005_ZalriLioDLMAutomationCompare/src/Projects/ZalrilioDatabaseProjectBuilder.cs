/*
 * Runs an MSBuild build of a migrations project, pointing its shadow database at the database it
 * is given. The database's connection supplies the server, the database name and, when set, a SQL
 * Server login. Backup of the shadow database is turned off and build artifacts are requested, so
 * that the build-output reader can find them afterwards.
 */
using ZalriLio.DLMAutomation.Compare.SchemaValidation;
using ZalriLio.DLMAutomation.MsBuild;
using ZalriLio.DLMAutomation.ReadyRoll.Project;
using ZalriLio.DLMAutomation.Shared;
using ZalriLio.DLMAutomation.Shared.Extensions;

namespace ZalriLio.DLMAutomation.Compare.Projects
{
    /// <summary>
    /// Builds a migrations project with MSBuild, using the given database as its shadow database
    /// and asking for the build artifacts (package script and snapshot).
    /// </summary>
    internal class ZalrilioDatabaseProjectBuilder : IZalrilioDatabaseProjectBuilder
    {
        private readonly IMsBuildTaskRunner _msBuildTaskRunner;
        private readonly ReadyRollProjectPropertiesBuilder _projectPropertiesBuilder;

        public ZalrilioDatabaseProjectBuilder(IMsBuildTaskRunner msBuildTaskRunner, ReadyRollProjectPropertiesBuilder projectPropertiesBuilder)
        {
            Guard.ArgumentNotNull(msBuildTaskRunner, nameof(msBuildTaskRunner));
            Guard.ArgumentNotNull(projectPropertiesBuilder, nameof(projectPropertiesBuilder));

            _msBuildTaskRunner = msBuildTaskRunner;
            _projectPropertiesBuilder = projectPropertiesBuilder;
        }

        /// <summary>
        /// The given database becomes the shadow database, so it should be one obtained for this
        /// purpose, such as the temporary database from TemporaryDatabaseProvider.
        /// </summary>
        public void Build(ZalrilioDatabaseProjectPath zalrilioDatabaseProject, IDatabase database)
        {
            var connection = database.DatabaseConnection;
            var properties = _projectPropertiesBuilder
                .WithShadowServer(connection.ServerInstance)
                .WithShadowName(connection.Database)
                .WithBackupShadowDatabase(false)
                .WithBuildArtifacts();
            // Without a SQL Server credential no user name or password is passed to the build.
            if (connection.SQLServerCredential != null)
            {
                properties = properties.WithShadowUserName(connection.SQLServerCredential.UserName)
                    .WithShadowPassword(connection.SQLServerCredential.Password.ConvertToString());
            }
            // The properties are built only here, after the optional login has been added, and the
            // build runs on the .sqlproj path.
            _msBuildTaskRunner.PerformBuild(zalrilioDatabaseProject.Path, properties.Build());
        }
    }
}
