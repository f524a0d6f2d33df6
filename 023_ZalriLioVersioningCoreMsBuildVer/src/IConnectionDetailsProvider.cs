namespace ZalriLio.Versioning.Core.MsBuild.VersioningProject
{
	/// <summary>
	/// Builds the connection strings shown in deployment logs and works out the shadow database
	/// name from evaluated project properties.
	/// </summary>
	public interface IConnectionDetailsProvider
	{
		/// <summary>
		/// Return the connection string for the shadow deployment database to be used in the MSBuild log
		/// </summary>
		/// <param name="projectPropertyRetriever">Where we get the evaluted project properties from</param>
		/// <param name="shadowParameters">The shadow connection parameters supplied by the user</param>
		/// <param name="targetParameters">The target connection parameters supplied by the user</param>
		/// <returns>The shadow connection string to be displayed in deployment logs</returns>
		string GetShadowConnectionString(IProjectPropertyRetriever projectPropertyRetriever,
			DatabaseConnectionParameters shadowParameters, DatabaseConnectionParameters targetParameters);

		/// <summary>
		/// Return the connection string for the target deployment database to be used in the MSBuild log
		/// </summary>
		/// <param name="projectPropertyRetriever">Where we get the evaluted project properties from</param>
		/// <param name="targetParameters">The target connection parameters supplied by the user</param>
		/// <returns>The target connection string to be displayed in deployment logs</returns>
		string GetTargetConnectionString(IProjectPropertyRetriever projectPropertyRetriever,
			DatabaseConnectionParameters targetParameters);

		/// <summary>
		/// Return the shadow database name using only the evaluated MSBuild properties
		/// </summary>
		/// <param name="projectPropertyRetriever">Where we get the evaluted project properties from</param>
		/// <returns>Name of shadow database</returns>
		string GetShadowDatabaseName(IProjectPropertyRetriever projectPropertyRetriever);
	}
}
