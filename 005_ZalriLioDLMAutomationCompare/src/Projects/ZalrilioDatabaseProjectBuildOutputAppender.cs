/*
 * Turns a .sqlproj path into a full migrations-project object after a build. It loads the
 * project's files through the project factory, then reads the build output next to them. The
 * result is a new project object, so the factory's project is left as it was.
 */
using System.IO;
using System.Text;
using ZalriLio.DLMAutomation.Compare.Domain.Projects;
using ZalriLio.DLMAutomation.Shared;
using ZalriLio.DLMAutomation.Shared.Extensions;
using ZalriLio.Shared.OSAbstractions.File;

namespace ZalriLio.DLMAutomation.Compare.Projects
{
    /// <summary>
    /// Reads a built migrations project: its files, and from its build output folder (bin/Output)
    /// the package script "&lt;project&gt;_Package.sql" and snapshot "&lt;project&gt;.snapshot",
    /// each left null when the build made none.
    /// </summary>
    internal class ZalrilioDatabaseProjectBuildOutputAppender : IZalrilioDatabaseProjectBuildOutputAppender
    {
        private readonly IProjectFactory _projectFactory;
        private readonly IFileSystem _fileSystem;

        public ZalrilioDatabaseProjectBuildOutputAppender(IProjectFactory projectFactory, IFileSystem fileSystem)
        {
            Guard.ArgumentNotNull(projectFactory, nameof(projectFactory));
            Guard.ArgumentNotNull(fileSystem, nameof(fileSystem));

            _projectFactory = projectFactory;
            _fileSystem = fileSystem;
        }

        /// <summary>
        /// Throws, through the factory, when the project's folder does not hold exactly one
        /// .sqlproj file.
        /// </summary>
        public ZalrilioDatabaseProject AddBuildOutputToProject(ZalrilioDatabaseProjectPath zalrilioDatabaseProjectPath)
        {
            var projectFolder = Path.GetDirectoryName(zalrilioDatabaseProjectPath.Path);
            var project = _projectFactory.CreateZalrilioDatabaseProject(projectFolder);
            // For "Db.sqlproj" the name is "Db", which gives bin/Output/Db_Package.sql and
            // bin/Output/Db.snapshot.
            var projectName = Path.GetFileNameWithoutExtension(project.SqlProjFileName);
            var outputFolder = Path.Combine(projectFolder, "bin", "Output");

            var packageScriptPath = Path.Combine(outputFolder, projectName + "_Package.sql");
            var snapshotPath = Path.Combine(outputFolder, projectName + ".snapshot");
            // A missing file gives null rather than an error, so a build that wrote no artifacts
            // still yields a project.
            var packageScript = _fileSystem.FileExists(packageScriptPath) ? _fileSystem.ReadAllText(packageScriptPath, Encoding.UTF8) : null;
            var snapshot = _fileSystem.FileExists(snapshotPath) ? _fileSystem.ReadAllBytes(snapshotPath) : null;
            // The files and project dependencies are carried over from the factory's project; only
            // the script and the snapshot are new.
            return new ZalrilioDatabaseProject(project.SqlProjFileName, project.Files, packageScript, snapshot, project.ProjectDependencies);
        }
    }
}
