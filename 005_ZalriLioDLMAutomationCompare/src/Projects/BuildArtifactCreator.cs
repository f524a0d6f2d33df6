/*
 * Turns a validated project into the build artifact that later gets exported or published. It
 * picks the artifact class from the project's runtime type and passes the schema documentation
 * through unchanged.
 */
using ZalriLio.DLMAutomation.Compare.Documentation;
using ZalriLio.DLMAutomation.Compare.Domain.BuildArtifacts;
using ZalriLio.DLMAutomation.Compare.Domain.Projects;
using ZalriLio.DLMAutomation.Compare.SchemaSources;
using ZalriLio.DLMAutomation.Shared;
using ZalriLio.DLMAutomation.Shared.Errors;

namespace ZalriLio.DLMAutomation.Compare.Projects
{
    /// <summary>
    /// A validated scripts folder becomes a database package; a validated migrations project a
    /// build artifact carrying its package script, snapshot and dependencies.
    /// </summary>
    internal class BuildArtifactCreator : IBuildArtifactCreator
    {
        public IBuildArtifact Create(IProject project, BuildArtifactMetadata metadata, SchemaDocumentation schemaDocumentation)
        {
            // Only project and metadata are checked, so schemaDocumentation may be null and goes
            // into the artifact as it is.
            Guard.ArgumentNotNull(project, nameof(project));
            Guard.ArgumentNotNull(metadata, nameof(metadata));

            switch (project)
            {
                case ScriptsFolder scriptsFolder:
                    // The package's source description comes from ForDatabasePackage, not from the
                    // metadata.
                    return new DatabasePackage(metadata, scriptsFolder, SchemaSourceDescription.ForDatabasePackage(), schemaDocumentation);
                case ZalrilioDatabaseProject zalrilioDatabaseProject:
                    // The package script and snapshot may be null when the build wrote no output;
                    // the artifact takes them as they are.
                    return new ZalrilioDatabaseBuildArtifact(metadata, zalrilioDatabaseProject, zalrilioDatabaseProject.PackageScript,
                        zalrilioDatabaseProject.SnapshotPackageBytes, zalrilioDatabaseProject.ProjectDependencies, schemaDocumentation);
                default:
                    // Any other IProject implementation ends the command with
                    // ProjectTypeNotSupported, naming the project's runtime type.
                    throw TerminatingException.New(CoreErrors.ProjectTypeNotSupported, null, project, nameof(Create), project.GetType().ToString());
            }
        }
    }
}
