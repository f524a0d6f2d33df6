/*
 * Builds a schema into a target database from either a database project or a scripts folder,
 * choosing the route by pattern matching on the source type. Build works on sources that already
 * exist at a path on disk and hands them straight to the project builder or the schema updater.
 * BuildWithoutWarnings takes in-memory projects, writes their files into a fresh temporary folder
 * and builds from there. For scripts folders it uses the schema-updater variant without warnings.
 * Any other source type ends in a terminating ProjectTypeNotSupported error that names the calling
 * method and the runtime type.
 */
using System.IO;
using ZalriLio.DLMAutomation.Compare.Compare;
using ZalriLio.DLMAutomation.Compare.Domain.Projects;
using ZalriLio.DLMAutomation.Compare.Projects;
using ZalriLio.DLMAutomation.Shared.Errors;
using ZalriLio.DLMAutomation.Shared.Extensions;
using ZalriLio.DLMAutomation.Shared.OS.Temp;
using ZalriLio.Shared.OSAbstractions.File;

namespace ZalriLio.DLMAutomation.Compare.SchemaValidation
{
    class ProjectBuilder : IProjectBuilder
    {
        private readonly IZalrilioDatabaseProjectBuilder _zalrilioDatabaseProjectBuilder;
        private readonly ISchemaUpdater _schemaUpdater;
        private readonly ITemporaryFolderFactory _temporaryFolderFactory;
        private readonly IFileSystem _fileSystem;

        public ProjectBuilder(IZalrilioDatabaseProjectBuilder zalrilioDatabaseProjectBuilder,
                                        ISchemaUpdater schemaUpdater,
                                        ITemporaryFolderFactory temporaryFolderFactory,
                                        IFileSystem fileSystem)
        {
            _zalrilioDatabaseProjectBuilder = zalrilioDatabaseProjectBuilder;
            _schemaUpdater = schemaUpdater;
            _temporaryFolderFactory = temporaryFolderFactory;
            _fileSystem = fileSystem;
        }

        public void Build(IProjectPath projectPath,IDatabase database, CreateDatabaseParameters createDatabaseParameters)
        {
            switch (projectPath)
            {
                case ZalrilioDatabaseProjectPath zalrilioProject:
                    _zalrilioDatabaseProjectBuilder.Build(zalrilioProject, database);
                    break;
                case ScriptsFolderPath scriptsFolderPath:
                    // Only the scripts-folder route receives the create-database parameters; the
                    // project builder gets just the path and the database.
                    _schemaUpdater.UpdateFromScriptsFolder(scriptsFolderPath.Path, database, createDatabaseParameters);
                    break;
                default:
                    throw TerminatingException.New(CoreErrors.ProjectTypeNotSupported, null, projectPath, "Build", projectPath.GetType().ToString());
            }
        }

        public void BuildWithoutWarnings(IProject project, IDatabase database, CreateDatabaseParameters createDatabaseParameters)
        {
            // The temporary folder lasts only for the build, since the using block disposes it
            // once the switch completes or throws.
            using (var tempFolder = _temporaryFolderFactory.CreateFolder())
            {
                switch (project)
                {
                    case ZalrilioDatabaseProject zalrilioDatabaseProject:
                        _fileSystem.WriteFilesToDisk(tempFolder.FullPath, zalrilioDatabaseProject.Files);
                        // The project file name is joined onto the temp folder so the builder sees
                        // the project where it was just written; a file named Db.sqlproj becomes
                        // the temp folder path plus Db.sqlproj.
                        var projectPath = Path.Combine(tempFolder.FullPath, zalrilioDatabaseProject.SqlProjFileName);
                        _zalrilioDatabaseProjectBuilder.Build(new ZalrilioDatabaseProjectPath(projectPath), database);
                        break;
                    case ScriptsFolder scriptsFolder:
                        _fileSystem.WriteFilesToDisk(tempFolder.FullPath, scriptsFolder.Files);
                        _schemaUpdater.UpdateFromScriptsFolderWithNoWarning(tempFolder.FullPath, database, createDatabaseParameters);
                        break;
                    default:
                        throw TerminatingException.New(CoreErrors.ProjectTypeNotSupported, null, project, "BuildWithoutWarnings", project.GetType().ToString());
                }
            }
        }
    }
}
