/*
 * Holds a database project's files, with byte contents keyed by string, together with its project
 * file name and an optional package script, snapshot bytes and dependencies.
 */
using System.Collections.Generic;

namespace ZalriLio.DLMAutomation.Compare.Domain.Projects
{
    public class ZalrilioDatabaseProject : IProject
    {
        public string PackageScript { get; }

        public byte[] SnapshotPackageBytes { get; }
        
        public string SqlProjFileName { get; }
        
        public IReadOnlyDictionary<string, byte[]> Files { get; }

        public IReadOnlyDictionary<string, byte[]> ProjectDependencies { get; }

        /// <summary>
        /// Only the file name and the files are required by the signature; the rest default to
        /// null, and nothing is checked, so callers must allow for null.
        /// </summary>
        public ZalrilioDatabaseProject(string sqlProjFileName, IReadOnlyDictionary<string, byte[]> files,
            string packageScript = null,
            byte[] snapshotPackageBytes = null, IReadOnlyDictionary<string, byte[]> projectDependencies = null)
        {
            SqlProjFileName = sqlProjFileName;
            Files = files;
            SnapshotPackageBytes = snapshotPackageBytes;
            ProjectDependencies = projectDependencies;
            PackageScript = packageScript;
        }

        public override string ToString()
        {
            return SqlProjFileName;
        }

        /// <summary>
        /// Name, ProjectDescription and ToString all return the project file name.
        /// </summary>
        public string ProjectDescription => SqlProjFileName;
        public string Name => SqlProjFileName;
    }
}
