/*
 * Creates database project objects: it constructs the project with its connection details and
 * settings, then loads its scripts through the injected scripts loader from a file-system view of
 * the project's root folder. The path-string overload targets a fixed declaration subfolder and
 * applies a fixed collation; the disconnected variant reads settings from an MSBuild project file
 * and supplies no connection details.
 */
using System.IO;
using log4net;
using ZalriLio.Versioning.Core.Connections;
using ZalriLio.Versioning.Core.VersioningProject;
using ZalriLio.Versioning.Engine.Api.Filesystem;
using ZalriLio.Versioning.Engine.Api.VersioningProject;
using ZalriLio.Versioning.Engine.Interaction.ProjectManipulation.MigrationLoad;

namespace ZalriLio.Versioning.Core.MsBuild.VersioningProject
{
    internal sealed class DatabaseProjectFactory : IDatabaseProjectFactory
    {
        /// <summary>
        /// Passed as the collation by the path-string overload; the DirectoryInfo overload defaults
        /// to an empty string instead.
        /// </summary>
        private const string ProjectCollation = "Latin1_General_CI_AS";
        private static readonly ILog Log = LogManager.GetLogger(typeof(DatabaseProjectFactory));
        private readonly ISettingsLoader _settingsLoader;
        private readonly IScriptsLoader _scriptsLoader;

        public DatabaseProjectFactory(ISettingsLoader settingsLoader, IScriptsLoader scriptsLoader)
        {
            _settingsLoader = settingsLoader;
            _scriptsLoader = scriptsLoader;
        }

        public IDatabaseProject CreateDatabaseProject(
            DirectoryInfo projectFolder,
            DatabaseConnectionInfo sandboxDatabaseProperties,
            DatabaseConnectionInfo shadowDatabaseProperties,
            DatabaseProjectSettings settings,
            string collation = "")
        {
            Log.Debug($"Creating Database Project for Folder '{projectFolder.FullName}'");

            var project = new DatabaseProject(projectFolder, sandboxDatabaseProperties, shadowDatabaseProperties, settings, collation);
            var projectFileSystemInfo = new ProjectFileSystemInfo(project.ProjectRootFolder.FullName, settings);
            // Scripts are assigned after construction and are read from the folder the project
            // reports as its root, combined with the same settings.
            project.Scripts = _scriptsLoader.LoadScripts(projectFileSystemInfo);

            return project;
        }

        public IDatabaseProject CreateDatabaseProject(string projectDirectoryPath, DatabaseConnectionInfo sandboxDatabaseProperties, DatabaseConnectionInfo shadowDatabaseProperties, DatabaseProjectSettings settings)
        {
            var schemaObjectDirectoryInfo = new DirectoryInfo(Path.Combine(projectDirectoryPath, SchemaObjectDirectoryProvider.DeclarationSubFolderName));
            return CreateDatabaseProject(schemaObjectDirectoryInfo, sandboxDatabaseProperties, shadowDatabaseProperties, settings, ProjectCollation);
        }

        public IDatabaseProject GetDisconnectedProjectFromMsBuildEvaluation(string projectFilePath)
        {
            var settings = _settingsLoader.LoadSettings(projectFilePath);
            var projectFolder = Path.GetDirectoryName(projectFilePath);

            // Goes through the string overload, so the project lives in the declaration subfolder
            // beside the project file and uses the fixed collation, with both connection infos
            // null.
            return CreateDatabaseProject(projectFolder, null, null, settings);
        }
    }
}
