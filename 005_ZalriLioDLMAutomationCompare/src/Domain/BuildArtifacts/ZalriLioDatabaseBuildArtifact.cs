/*
 * Build artifact for a database project that carries the package script, snapshot bytes,
 * dependency files and documentation alongside the metadata's id, version and description. Unlike
 * DatabasePackage, it is not a schema source and has no visitor methods. The constructor stores
 * each argument as given without checks, so any of them may be null.
 */
using System.Collections.Generic;
using ZalriLio.DLMAutomation.Compare.Documentation;
using ZalriLio.DLMAutomation.Compare.Domain.Projects;

namespace ZalriLio.DLMAutomation.Compare.Domain.BuildArtifacts
{
    public class ZalrilioDatabaseBuildArtifact : IBuildArtifact
    {
        public ZalrilioDatabaseBuildArtifact(BuildArtifactMetadata buildArtifactMetadata,
            ZalrilioDatabaseProject zalrilioDatabaseProject,
            string packageScript, byte[] snapshotPackageBytes, IReadOnlyDictionary<string, byte[]> projectDependencies,
            SchemaDocumentation schemaDocumentation)
        {
            Id = buildArtifactMetadata.PackageId;
            Version = buildArtifactMetadata.Version;
            PackageDescription = buildArtifactMetadata.PackageDescription;
            SchemaDocumentation = schemaDocumentation;
            // The package script, snapshot bytes and dependencies are stored separately from the
            // project's own properties of the same names, and nothing here keeps them in step.
            PackageScript = packageScript;
            SnapshotPackageBytes = snapshotPackageBytes;
            ProjectDependencies = projectDependencies;
            ZalrilioDatabaseProject = zalrilioDatabaseProject;
        }
        
        public SchemaDocumentation SchemaDocumentation { get; }
        
        public string Id { get; }
        public string Version { get; }
        public string PackageDescription { get; }
        public string PackageScript { get; }
        public byte[] SnapshotPackageBytes { get; }
        public IReadOnlyDictionary<string, byte[]> ProjectDependencies { get; }
        public ZalrilioDatabaseProject ZalrilioDatabaseProject { get; }
        

        /// <summary>
        /// Name joins id and version with a dot, so id Sales and version 2.0 give Sales.2.0.
        /// </summary>
        public string Name => $"{Id}.{Version}";
    }
}
