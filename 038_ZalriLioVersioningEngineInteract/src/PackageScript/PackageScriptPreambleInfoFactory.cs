/*
 * Assembles the header details of a package script from four values. These are the target database
 * name, the local time of generation, the generating machine's name and the product version from
 * the injected provider, all set through the preamble builder.
 */
using System;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.PackageScript;
using ZalriLio.Versioning.Engine.Interaction.ArtifactGeneration.Version;

namespace ZalriLio.Versioning.Engine.Interaction.ArtifactGeneration.PackageScript;

public interface IPackageScriptPreambleInfoFactory
{
    PackageScriptPreambleInfo GetScriptPreambleInfo(string targetDatabaseName);
}

internal sealed class PackageScriptPreambleInfoFactory : IPackageScriptPreambleInfoFactory
{
    private readonly IProductVersionNumberProvider _productVersionNumberProvider;
    public PackageScriptPreambleInfoFactory(IProductVersionNumberProvider productVersionNumberProvider)
    {
        _productVersionNumberProvider = productVersionNumberProvider;
    }

    public PackageScriptPreambleInfo GetScriptPreambleInfo(string targetDatabaseName)
    {
        // DateTime.Now is local time, not UTC, so the stamped time reflects the generating
        // machine's time zone.
        var scriptGenerationTime = DateTime.Now;
        string machineName = Environment.MachineName;
        string productVersionNumber = _productVersionNumberProvider.GetProductVersionNumber();

        return PackageScriptPreambleInfo.CreateBuilder()
            .SetTargetDatabaseName(targetDatabaseName)
            .SetScriptGenerationTime(scriptGenerationTime)
            .SetMachineName(machineName)
            .SetProductVersionNumber(productVersionNumber)
            .Build();
    }
}
