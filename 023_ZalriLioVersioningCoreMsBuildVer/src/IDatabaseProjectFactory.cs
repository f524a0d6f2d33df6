/*
 * Contract for building IDatabaseProject instances. One way takes a project folder, sandbox and
 * shadow connection details and settings. The other builds a project without connections from an
 * MSBuild evaluation of a project file.
 */
using System.IO;
using ZalriLio.Versioning.Core.Connections;
using ZalriLio.Versioning.Core.VersioningProject;
using ZalriLio.Versioning.Engine.Api.VersioningProject;

namespace ZalriLio.Versioning.Core.MsBuild.VersioningProject
{
	public interface IDatabaseProjectFactory
	{
		IDatabaseProject CreateDatabaseProject(string projectDirectoryPath,
			DatabaseConnectionInfo sandboxDatabaseProperties, DatabaseConnectionInfo shadowDatabaseProperties,
			DatabaseProjectSettings settings);

		IDatabaseProject GetDisconnectedProjectFromMsBuildEvaluation(string projectFilePath);

		/// <summary>
		/// This overload takes the folder as DirectoryInfo and treats collation as an empty string
		/// when the caller omits it.
		/// </summary>
		IDatabaseProject CreateDatabaseProject(DirectoryInfo projectFolder,
			DatabaseConnectionInfo sandboxDatabaseProperties,
			DatabaseConnectionInfo shadowDatabaseProperties, DatabaseProjectSettings settings, string collation = "");
	}
}
