/*
 * Decides what kind of project a path points to, and loads a migrations project from its folder.
 * Both public methods find .sqlproj files through the same top-level search. Every disk access
 * goes through the injected IFileSystem, so tests can supply their own file system.
 */
using System;
using System.IO;
using System.Linq;
using ZalriLio.DLMAutomation.Compare.Domain.Projects;
using ZalriLio.DLMAutomation.Shared;
using ZalriLio.DLMAutomation.Shared.Errors;
using ZalriLio.DLMAutomation.Shared.Extensions;
using ZalriLio.Shared.OSAbstractions.File;

namespace ZalriLio.DLMAutomation.Compare.Projects
{
    /// <summary>
    /// A .sqlproj file, or a folder holding one, is a migrations project; any other folder is a
    /// scripts folder. Other files are no project.
    /// </summary>
    internal class ProjectFactory : IProjectFactory
    {
        private readonly IFileSystem _fileSystem;

        public ProjectFactory(IFileSystem fileSystem)
        {
            Guard.ArgumentNotNull(fileSystem, nameof(fileSystem));

            _fileSystem = fileSystem;
        }

        /// <summary>
        /// Checks in order. An existing file ending in .sqlproj is a migrations project. An
        /// existing folder with exactly one .sqlproj file at its top level is that project; with
        /// none, or with two or more such as A.sqlproj and B.sqlproj, it is a scripts folder.
        /// Anything else, such as readme.txt or a path that does not exist, ends the command.
        /// </summary>
        public IProjectPath CreateFromPath(string path)
        {
            Guard.ArgumentNotNull(path, nameof(path));

            if (_fileSystem.FileExists(path) && IsSqlProj(path))
            {
                // GetFullPath resolves a relative path against the current directory.
                return new ZalrilioDatabaseProjectPath(Path.GetFullPath(path));
            }
            if (_fileSystem.DirectoryExists(path))
            {
                var sqlProjFiles = FindSqlProjFiles(path);
                return sqlProjFiles.Length == 1
                    ? (IProjectPath) new ZalrilioDatabaseProjectPath(Path.GetFullPath(sqlProjFiles[0]))
                    : ScriptsFolderPath.NewScriptsFolderPath(path, _fileSystem);
            }
            throw TerminatingException.New(CoreErrors.PathIsNotASupportedProject, null, path, path);
        }

        public ZalrilioDatabaseProject CreateZalrilioDatabaseProject(string folderPath)
        {
            Guard.ArgumentNotNull(folderPath, nameof(folderPath));

            // A missing folder counts as zero .sqlproj files, so it fails with the same error as a
            // folder that has none.
            var sqlProjFiles = _fileSystem.DirectoryExists(folderPath) ? FindSqlProjFiles(folderPath) : new string[0];
            if (sqlProjFiles.Length != 1)
            {
                throw TerminatingException.New(CoreErrors.CanNotLocateASingleSqlProjFile, null, folderPath);
            }
            // Keeps only the file name, for example "Db.sqlproj", together with every file the
            // folder holds on disk.
            return new ZalrilioDatabaseProject(Path.GetFileName(sqlProjFiles[0]), _fileSystem.GetFilesFromDisk(folderPath));
        }

        private string[] FindSqlProjFiles(string folderPath)
        {
            // The extension test after the pattern keeps only names whose extension is exactly
            // .sqlproj, whatever the pattern matching of the file-system abstraction lets through.
            return _fileSystem.EnumerateFiles(folderPath, "*.sqlproj", SearchOption.TopDirectoryOnly).Where(IsSqlProj).ToArray();
        }

        private static bool IsSqlProj(string path)
        {
            // The comparison ignores case, so "DB.SQLPROJ" counts as a project file.
            return string.Equals(Path.GetExtension(path), ".sqlproj", StringComparison.OrdinalIgnoreCase);
        }
    }
}
