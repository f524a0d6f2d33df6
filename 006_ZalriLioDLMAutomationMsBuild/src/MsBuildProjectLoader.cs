/*
 * Turns a project file path and global properties into an IMsBuildProject by loading the file into
 * a new ProjectCollection and taking an executable instance of it.
 */
using System.Collections.Generic;
using Microsoft.Build.Evaluation;
using Microsoft.Build.Execution;

namespace ZalriLio.DLMAutomation.MsBuild
{
    public interface IMsBuildProjectLoader
    {
        IMsBuildProject LoadProject(string projectFilePath, IDictionary<string, string> globalProperties);
    }

    internal class MsBuildProjectLoader : IMsBuildProjectLoader
    {
        //Loads the project, evaluates and creates an instance that is ready to execute 
        public IMsBuildProject LoadProject(string projectFilePath, IDictionary<string, string> globalProperties)
        {
            var project =
                new ProjectCollection().LoadProject(projectFilePath, globalProperties, null);
            return new MsBuildProject(project.CreateProjectInstance());
        }
    }
}
