/*
 * Contract combining a project, build artifact metadata and schema documentation into a single
 * build artifact.
 */
using ZalriLio.DLMAutomation.Compare.Documentation;
using ZalriLio.DLMAutomation.Compare.Domain.BuildArtifacts;
using ZalriLio.DLMAutomation.Compare.Domain.Projects;

namespace ZalriLio.DLMAutomation.Compare.Projects
{
    public interface IBuildArtifactCreator
    {
        IBuildArtifact Create (IProject project,
            BuildArtifactMetadata metadata,
            SchemaDocumentation schemaDocumentation);
    }
}
