/*
 * Reads the product version from the file version resource of the assembly containing this class,
 * found through that assembly's on-disk location.
 */
using System.Diagnostics;
using System.Reflection;

namespace ZalriLio.Versioning.Engine.Interaction.ArtifactGeneration.Version;

internal sealed class ProductVersionNumberProvider : IProductVersionNumberProvider
{
    public string GetProductVersionNumber()
    {
        var executingAssembly = Assembly.GetExecutingAssembly();
        return FileVersionInfo.GetVersionInfo(executingAssembly.Location).ProductVersion;
    }
}
