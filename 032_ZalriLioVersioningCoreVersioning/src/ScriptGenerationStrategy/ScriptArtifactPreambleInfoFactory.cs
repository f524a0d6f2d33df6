/*
 * Builds the preamble info stamped into patch scripts. It gathers the server name and database
 * paths from the connection strategy, the current local time, this machine's name and the product
 * version. It normalises the project folder path and then passes every value into
 * PatchScriptPreambleInfo's builder. Each call reads the clock and machine name afresh, so two
 * calls can produce different preambles.
 */
using System;
using System.IO;
using ZalriLio.Versioning.Core.Connections.ConnectionStrategies;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.PatchScript;
using ZalriLio.Versioning.Engine.Interaction.ArtifactGeneration.Version;

namespace ZalriLio.Versioning.Core.VersioningProjectMigrations.ScriptGenerationStrategy
{
    internal sealed class ScriptArtifactPreambleInfoFactory : IPreambleInfoFactory<PatchScriptPreambleInfo>
    {
        private readonly IProductVersionNumberProvider _productVersionNumberProvider;

        public ScriptArtifactPreambleInfoFactory( IProductVersionNumberProvider productVersionNumberProvider )
        {
            _productVersionNumberProvider = productVersionNumberProvider;
        }

        public PatchScriptPreambleInfo GetPreambleInfo(
            IDatabaseConnectionStrategy connectionStrategy,
            string databaseName,
            string projectFolderPath
            )
        {
            var internalServerName = connectionStrategy.GetInternalServerName();
            var databasePaths = connectionStrategy.GetDatabasePaths();
            // Local time, not UTC, is recorded.
            var scriptGenerationTime = DateTime.Now;
            var machineName = Environment.MachineName;
            var productVersionNumber = _productVersionNumberProvider.GetProductVersionNumber();
            
            // Trims every trailing primary separator and adds exactly one back, so on Windows both
            // C:\proj and C:\proj\\ become C:\proj\; the alternate separator is not trimmed, and a
            // null path throws here.
            var projectFolderDeployPath = projectFolderPath.TrimEnd( Path.DirectorySeparatorChar ) + Path.DirectorySeparatorChar;

            return PatchScriptPreambleInfo.CreateBuilder()
                .SetDeployPath( projectFolderDeployPath )
                .SetTargetDatabaseName( databaseName )
                .SetInternalServerName( internalServerName )
                .SetDatabasePaths( databasePaths )
                .SetScriptGenerationTime( scriptGenerationTime )
                .SetMachineName( machineName )
                .SetProductVersionNumber( productVersionNumber )
                .Build();
        }
    }
}
