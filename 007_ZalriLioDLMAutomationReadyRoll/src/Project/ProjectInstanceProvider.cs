/*
 * Loads a project file with MSBuild global properties taken from the properties builder and
 * returns an executable ProjectInstance.
 */
using System.Data.SqlClient;
using Microsoft.Build;
using Microsoft.Build.Evaluation;
using Microsoft.Build.Execution;
using ZalriLio.DLMAutomation.Shared.Errors;
using ZalriLio.DLMAutomation.Shared.OS.Temp;
using ZalriLio.DLMAutomation.Shared.OS;

namespace ZalriLio.DLMAutomation.ReadyRoll.Project
{
    internal class ProjectInstanceProvider : IProjectInstanceProvider
    {
        private readonly ReadyRollProjectPropertiesBuilder _readyRollProjectPropertiesBuilder;

        public ProjectInstanceProvider(ReadyRollProjectPropertiesBuilder readyRollProjectPropertiesBuilder)
        {
            _readyRollProjectPropertiesBuilder = readyRollProjectPropertiesBuilder;
        }

        public ProjectInstance CreateProjectInstance(string projectPath)
        {
            // The injected builder has no With calls applied, so the only global property is
            // ReadyRollTargetsPath from the locator.
            var projectProperties = _readyRollProjectPropertiesBuilder.Build();
            // A new collection per call keeps loaded projects from being shared between calls. The
            // null tools version lets MSBuild choose its default.
            var projectCollection = new ProjectCollection();
            var loadedProject = projectCollection.LoadProject(projectPath, projectProperties, null);
            return loadedProject.CreateProjectInstance();
        }
    }
}
