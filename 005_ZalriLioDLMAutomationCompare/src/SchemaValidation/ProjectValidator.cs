/*
 * Turns a project path into a validated project, always starting from the project factory's
 * reading of the path. ValidateProject builds the project against a temporary database and leaves
 * the result to the disk-backed validator. ManualValidateProject skips the database and just loads
 * the project's files from disk.
 */
using System.IO;
using ZalriLio.DLMAutomation.Compare.Domain.Projects;
using ZalriLio.DLMAutomation.Compare.Projects;
using ZalriLio.DLMAutomation.Shared.Errors;
using ZalriLio.DLMAutomation.Shared.Extensions;
using ZalriLio.Shared.OSAbstractions.File;
using ZalriLio.Shared.OSAbstractions.Time;

namespace ZalriLio.DLMAutomation.Compare.SchemaValidation
{
    class ProjectValidator : IProjectValidator
    {
        private readonly IProjectFactory _projectFactory;
        private readonly IDiskBackedProjectValidator _diskBackedProjectValidator;
        private readonly IFileSystem _fileSystem;
        private readonly IClock _clock;
        private readonly ITemporaryDatabaseProvider _temporaryDatabaseProvider;

        public ProjectValidator(IProjectFactory projectFactory,
            IDiskBackedProjectValidator diskBackedProjectValidator,
            IFileSystem fileSystem,
            IClock clock,
            ITemporaryDatabaseProvider temporaryDatabaseProvider)
        {
            _projectFactory = projectFactory;
            _diskBackedProjectValidator = diskBackedProjectValidator;
            _fileSystem = fileSystem;
            _clock = clock;
            _temporaryDatabaseProvider = temporaryDatabaseProvider;
        }

        public IProject ValidateProject(string projectPath, CreateDatabaseParameters createDatabaseParameters)
        {
            var project = _projectFactory.CreateFromPath(projectPath);
            // The using block disposes the temporary database as soon as validation returns or
            // throws, so the returned project cannot rely on that database still existing.
            using (IDatabase database = _temporaryDatabaseProvider.GetDatabase(project,createDatabaseParameters))
                return _diskBackedProjectValidator.ValidateProject(project, database, createDatabaseParameters);
        }

        public IProject ManualValidateProject(string projectPath)
        {
            var project = _projectFactory.CreateFromPath(projectPath);
            switch (project)
            {
                case ScriptsFolderPath sfp:
                    // For a scripts folder, the folder's files are read from disk and stamped with
                    // the current local time.
                    var files = _fileSystem.GetFilesFromDisk(sfp.Path);
                    return new ScriptsFolder(files, sfp.Description, _clock.GetLocalTime());
                case ZalrilioDatabaseProjectPath rdpp:
                    // A database project path points at the project file, so the factory is given
                    // that file's directory to load the project from.
                    var fileDirectory = Path.GetDirectoryName(rdpp.Path);
                    return _projectFactory.CreateZalrilioDatabaseProject(fileDirectory);
                default:
                    throw TerminatingException.New(CoreErrors.ProjectTypeNotSupported, null, project, "ManualValidateProject", project.GetType().ToString());
            }
        }
    }
}
