/*
 * Supplies the product version string that script preambles record.
 */
namespace ZalriLio.Versioning.Engine.Interaction.ArtifactGeneration.Version;

public interface IProductVersionNumberProvider
{
    string GetProductVersionNumber();
}
