/*
 * Read-only shape shared by build artifacts: id, version, name, package description and schema
 * documentation.
 */
using ZalriLio.DLMAutomation.Compare.Documentation;

namespace ZalriLio.DLMAutomation.Compare.Domain.BuildArtifacts
{
    public interface IBuildArtifact
    {
        string Id { get; }

        string Version { get; }

        string Name { get; }

        string PackageDescription { get; }

        SchemaDocumentation SchemaDocumentation { get; }
    }
}
