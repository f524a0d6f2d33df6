/*
 * A built database package that counts both as a schema source and as a build artifact, wrapping a
 * scripts folder and its documentation. The constructor copies id, version and description out of
 * the metadata into its own properties. Accept sends a visitor to VisitDatabasePackage.
 */
using ZalriLio.DLMAutomation.Compare.Documentation;
using ZalriLio.DLMAutomation.Compare.Domain.Projects;
using ZalriLio.DLMAutomation.Compare.SchemaSources;

namespace ZalriLio.DLMAutomation.Compare.Domain.BuildArtifacts
{
    public class DatabasePackage : ISchemaSource, IBuildArtifact
    {
        public DatabasePackage(BuildArtifactMetadata buildArtifactMetadata, ScriptsFolder scriptsFolder,
            SchemaSourceDescription schemaSourceDescription, SchemaDocumentation schemaDocumentation)
        {
            ScriptsFolder = scriptsFolder;
            Id = buildArtifactMetadata.PackageId;
            Version = buildArtifactMetadata.Version;
            PackageDescription = buildArtifactMetadata.PackageDescription;
            Description = schemaSourceDescription;
            SchemaDocumentation = schemaDocumentation;
        }

        public ScriptsFolder ScriptsFolder { get; }
        
        public SchemaDocumentation SchemaDocumentation { get; }

        public string Id { get; }
        public string Version { get; }
        public string PackageDescription { get; }

        /// <summary>
        /// Name joins id and version with a dot, so id Sales and version 1.2 give Sales.1.2.
        /// </summary>
        public string Name => $"{Id}.{Version}";
        
        public T Accept<T>(SchemaSourceVisitor<T> visitor)
        {
            return visitor.VisitDatabasePackage(this);
        }

        /// <summary>
        /// Instead of visiting the package, this forwards the visitor to the wrapped scripts
        /// folder, so it is handled exactly as that folder would be.
        /// </summary>
        public T AcceptToProxy<T>(SchemaSourceVisitor<T> visitor)
        {
            return ScriptsFolder.Accept(visitor);
        }

        public SchemaSourceDescription Description { get; }

        public override string ToString()
        {
            return $"{Name} Database Package";
        }
    }
}
