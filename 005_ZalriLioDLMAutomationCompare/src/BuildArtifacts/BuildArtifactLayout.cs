namespace ZalriLio.DLMAutomation.Compare.BuildArtifacts
{
    /// <summary>
    /// Relative names of the exported artifact layout. Exporters and importers must agree on them,
    /// so renaming one changes where existing artifacts are read from.
    /// </summary>
    public static class BuildArtifactLayout
    {
        // This file is the generic metadata stored in the root folder of the exported
        // artifact, allowing us to easily distinguish Zalrilio artifacts from any other
        // file (as they could be ripped and extracted as .nupkg or .zip).
        public const string BuildArtifactInfoFileName = "BuildArtifact.json";

        // The export process generates a .nuspec file to create a .nupkg.  If
        // nothing else it serves as another indicator of our packages, saving
        // us from writing a custom format when .nupkg handles all the hard work
        // for us.
        public const string BuildArtifactNuspecFileName = "BuildArtifact.nuspec";

        // Files which pertain to a particular database are stored under this folder.
        // This may be used to identify multiple databases if needed.
        public const string DatabaseFolder = "db";

        // Folder path within the DatabaseFolder for a Database Build Artifact or Database Release Artifact
        // that contains the projects that the database build depends upon.
        public const string ProjectDependenciesFolder = "dependencies";

        // Folder path within the DatabaseFolder that contains all project related files.
        public const string ProjectFolder = "project";

        // Folder path within the DatabaseFolder that contains all state related files.
        public const string StateFolder = "state";

        // Folder name within the DatabaseFolder to contain output of database build.
        public const string OutputFolder = "output";

        // Folder path inside the DatabaseFolder that contains documentation files.
        public const string DocumentationFolder = "docs";

        // File name for the PackageScript file within the OutputFolder.
        public const string PackageScriptFileName = "PackageScript.sql";

        // File name for the SnapshotPackageBytes within the OutputFolder.
        public const string SnapshotPackageFileName = "SnapshotPackageBytes.bin";
    }
}
