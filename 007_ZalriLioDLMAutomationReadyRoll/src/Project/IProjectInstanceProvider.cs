/*
 * Loads an MSBuild project file into an evaluated, executable ProjectInstance.
 */
using Microsoft.Build.Execution;

namespace ZalriLio.DLMAutomation.ReadyRoll.Project
{
    public interface IProjectInstanceProvider
    {
        ProjectInstance CreateProjectInstance(string projectPath);
    }
}
