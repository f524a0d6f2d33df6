/*
 * Wraps an evaluated MSBuild project instance so callers can read evaluated properties and run one
 * target, with build output sent to the application's log and the outcome reduced to an
 * MsBuildResult.
 */
using System.Collections.Generic;
using Microsoft.Build.Execution;
using Microsoft.Build.Framework;
using ZalriLio.DLMAutomation.Shared.Logging;

namespace ZalriLio.DLMAutomation.MsBuild
{
    public interface IMsBuildProject
    {
        string GetPropertyValue(string propertyName);
        MsBuildResult Build(string target, ILog log);
    }

    internal class MsBuildProject : IMsBuildProject
    {
        private readonly ProjectInstance _project;

        public MsBuildProject(ProjectInstance project)
        {
            _project = project;
        }

        public string GetPropertyValue(string propertyName)
        {
            // Returns null when the property is not defined, instead of throwing.
            return _project.GetProperty(propertyName)?.EvaluatedValue;
        }

        public MsBuildResult Build(string target, ILog log)
        {
            // A new logger for each build, so its indentation state starts empty on every call.
            var msBuildLogger = new MsBuildTaskLogger(log);
            var buildParameters = new BuildParameters {Loggers = new List<ILogger> {msBuildLogger}};

            var requestData = new BuildRequestData(_project, new[] {target});

            var result = BuildManager.DefaultBuildManager.Build(buildParameters, requestData);
            return new MsBuildResult(result);
        }
    }
}
