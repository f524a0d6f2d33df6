/*
 * Builds a database project in two steps. Settings are loaded from the evaluated MSBuild project
 * instance, then handed to the project factory with the folder and the target and shadow
 * connection details.
 */
using Microsoft.Build.Execution;
using ReadyRoll.MsBuild.Contracts;
using ZalriLio.Versioning.Core.Connections;
using ZalriLio.Versioning.Core.MsBuild.VersioningProject;
using ZalriLio.Versioning.Core.MsBuild.VersioningProject.Settings;
using ZalriLio.Versioning.Core.VersioningProject;

namespace ReadyRoll.MsBuild
{
	/// <summary>
	/// Reads the project's settings from the evaluated project and builds the database project in
	/// its folder.
	/// </summary>
	internal sealed class DatabaseProjectProvider : IDatabaseProjectProvider
	{
		private readonly IMsBuildSettingsLoader _settingsLoader;
		private readonly IDatabaseProjectFactory _databaseProjectFactory;

		public DatabaseProjectProvider(IMsBuildSettingsLoader settingsLoader, IDatabaseProjectFactory databaseProjectFactory)
		{
			_settingsLoader = settingsLoader;
			_databaseProjectFactory = databaseProjectFactory;
		}

		public IDatabaseProject CreateDatabaseProject(string projectFolder, DatabaseConnectionInfo targetDatabaseProperties,
			DatabaseConnectionInfo shadowDatabaseProperties, ProjectInstance projectInstance)
		{
			// Settings are loaded on every call, so each project reflects the project instance
			// passed in rather than a cached copy.
			var settings = _settingsLoader.LoadSettings(projectInstance);
			return _databaseProjectFactory.CreateDatabaseProject(projectFolder, targetDatabaseProperties, shadowDatabaseProperties, settings);
		}
	}
}
