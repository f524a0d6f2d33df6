using Microsoft.Build.Execution;
using ZalriLio.Versioning.Core.Connections;
using ZalriLio.Versioning.Core.VersioningProject;

namespace ReadyRoll.MsBuild.Contracts
{
	/// <summary>
	/// Makes a database project from an evaluated .sqlproj and the connections to use.
	/// </summary>
	public interface IDatabaseProjectProvider
	{
		IDatabaseProject CreateDatabaseProject(string projectFolder, DatabaseConnectionInfo targetDatabaseProperties,
			DatabaseConnectionInfo shadowDatabaseProperties, ProjectInstance projectInstance);
	}
}
