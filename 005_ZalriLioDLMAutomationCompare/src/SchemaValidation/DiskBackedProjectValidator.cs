/*
 * Validates a project on disk by building it against a supplied database, then turns the build
 * output into a project object. The build runs through the project builder; if it throws, the
 * exception propagates and the success message is not logged. After the build, the runtime type of
 * the project path selects the result. A database project path gets its build output appended. A
 * scripts folder path is read from disk into a ScriptsFolder stamped with the local time. Any
 * other path type raises a terminating error.
 */
using ZalriLio.DLMAutomation.Compare.Compare;
using ZalriLio.DLMAutomation.Compare.Domain.Projects;
using ZalriLio.DLMAutomation.Compare.Projects;
using ZalriLio.DLMAutomation.Compare.SchemaSources;
using ZalriLio.DLMAutomation.Shared;
using ZalriLio.DLMAutomation.Shared.Errors;
using ZalriLio.DLMAutomation.Shared.Extensions;
using ZalriLio.DLMAutomation.Shared.Logging;
using ZalriLio.DLMAutomation.Shared.OS;
using ZalriLio.Shared.OSAbstractions.File;
using ZalriLio.Shared.OSAbstractions.Time;

namespace ZalriLio.DLMAutomation.Compare.SchemaValidation
{
    internal class DiskBackedProjectValidator : IDiskBackedProjectValidator
    {
        private readonly ILog _log;
        private readonly IZalrilioDatabaseProjectBuildOutputAppender _zalrilioDatabaseProjectBuildOutputAppender;
        private readonly IFileSystem _fileSystem;
        private readonly IClock _clock;
        private readonly IProjectBuilder _projectBuilder;

        public DiskBackedProjectValidator(ILog log, IZalrilioDatabaseProjectBuildOutputAppender zalrilioDatabaseProjectBuildOutputAppender, IFileSystem fileSystem, IClock clock, IProjectBuilder projectBuilder)
        {
            _log = log;
            _zalrilioDatabaseProjectBuildOutputAppender = zalrilioDatabaseProjectBuildOutputAppender;
            _fileSystem = fileSystem;
            _clock = clock;
            _projectBuilder = projectBuilder;
        }

        public IProject ValidateProject(IProjectPath projectPath, IDatabase database, CreateDatabaseParameters createDatabaseParameters)
        {
            _log.Info($"Validating project '{projectPath}'.");
            // The guard comes after the first log line, so a null path is logged and only then
            // rejected, before the build starts.
            Guard.ArgumentNotNull(projectPath, nameof(projectPath));

            _projectBuilder.Build(projectPath, database, createDatabaseParameters);

            _log.Info("Schema validation successful.");
            return CreateProjectFromBuildOutput(projectPath);
        }

        private IProject CreateProjectFromBuildOutput(IProjectPath projectPath)
        {
            switch (projectPath)
            {
                case ZalrilioDatabaseProjectPath zalrilioProjectPath:
                    return _zalrilioDatabaseProjectBuildOutputAppender.AddBuildOutputToProject(zalrilioProjectPath);
                case ScriptsFolderPath scriptsFolderPath:
                    // Files are read from disk at this point, after the build has finished, and
                    // the current local time is stored with them.
                    return new ScriptsFolder(_fileSystem.GetFilesFromDisk(scriptsFolderPath.Path), scriptsFolderPath.Description, _clock.GetLocalTime());
            }
            // Reached only when neither case matches; the error carries the path, this method's
            // name and the path's concrete type name.
            throw TerminatingException.New(CoreErrors.ProjectTypeNotSupported, null, projectPath, nameof(CreateProjectFromBuildOutput), projectPath.GetType().ToString());
        }
    }
}
