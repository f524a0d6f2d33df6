using System.IO;
using ZalriLio.Versioning.Core.Connections.ConnectionStrategies;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.InternalScripts;

namespace ZalriLio.Versioning.Core.VersioningProjectMigrations.ScriptGenerationStrategy
{
    /// <summary>
    /// Produces preamble information for any internal scripts generated inside this plugin. For example, 
    /// this creates preamble information for the patch script.
    /// </summary>
    internal sealed class InternalScriptPreambleInfoFactory : IPreambleInfoFactory<InternalScriptPreambleInfo>
    {
        /// <summary>
        /// Creates the internal script preamble information needed from the connection strategy and matching database name.
        /// </summary>
        /// <param name="connectionStrategy">A connection strategy that contains information about how to connect to the database.</param>
        /// <param name="databaseName">If this is populated so the script message can use it, otherwise this can be null.</param>
        /// <param name="projectFolderPath">The project folder path.</param>
        public InternalScriptPreambleInfo GetPreambleInfo(IDatabaseConnectionStrategy connectionStrategy, string databaseName, string projectFolderPath)
        {
            // Path.DirectorySeparatorChar is the backslash on the .NET Framework on Windows.
            var databasePaths = connectionStrategy.GetDatabasePaths();
            // Exactly one trailing separator is guaranteed, for example "C:\proj\\" and "C:\proj"
            // both become "C:\proj\". A null projectFolderPath throws NullReferenceException here.
            var deployPath = projectFolderPath.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;

            return InternalScriptPreambleInfo.CreateBuilder().SetDeployPath(deployPath).SetTargetDatabaseName(databaseName).SetDatabasePaths(databasePaths).Build();
        }
    }
}
