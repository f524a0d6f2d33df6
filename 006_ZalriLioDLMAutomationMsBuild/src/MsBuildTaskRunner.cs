/*
 * Runs the Clean or Build target of a project file and turns a failed run into a
 * TerminatingException. Both public methods go through PerformTask, which loads the project again
 * through the injected loader and builds the requested target with the runner's log. As a result,
 * every call evaluates the file again with the given global properties.
 */
using System.Collections.Generic;
using ZalriLio.DLMAutomation.Shared.Errors;
using ZalriLio.DLMAutomation.Shared.Logging;

namespace ZalriLio.DLMAutomation.MsBuild
{
    public interface IMsBuildTaskRunner
    {
        void PerformBuild(
            string projectPath, 
            IDictionary<string, string> globalProperties);

        void PerformClean(
            string projectPath, 
            IDictionary<string, string> globalProperties);
    }

    internal class MsBuildTaskRunner : IMsBuildTaskRunner
    {
        private readonly ILog _log;
        private readonly IMsBuildProjectLoader _msBuildProjectLoader;

        public MsBuildTaskRunner(ILog log, IMsBuildProjectLoader msBuildProjectLoader)
        {
            _log = log;
            _msBuildProjectLoader = msBuildProjectLoader;
        }

        public void PerformClean(string projectPath, IDictionary<string, string> globalProperties)
        {
            var cleanResult = PerformTask(projectPath, globalProperties, "Clean");
            // A failed Clean is reported as a database clean error. The underlying exception,
            // which may be null, is passed as the inner cause, and its message as the format
            // argument.
            if (!cleanResult.Success)
                throw TerminatingException.New(CoreErrors.DatabaseCleanError, cleanResult.Exception,
                    exceptionMessageArguments: cleanResult.Exception?.Message);
        }

        public void PerformBuild(string projectPath, 
            IDictionary<string, string> globalProperties)
        {
            var buildResult = PerformTask(projectPath, globalProperties, "Build");
            // A failed Build is reported as a schema validation error, not as a generic build
            // error.
            if (!buildResult.Success)
                throw TerminatingException.New(CoreErrors.SchemaValidationError, buildResult.Exception,
                    exceptionMessageArguments: buildResult.Exception?.Message);
        }

        private MsBuildResult PerformTask(string projectPath, IDictionary<string, string> globalProperties,
            string target)
        {
            var project = _msBuildProjectLoader.LoadProject(projectPath, globalProperties);
            return project.Build(target, _log);
        }
    }
}
