/*
 * Persists an MSBuild project by writing it back through Project.Save.
 */
namespace ZalriLio.Versioning.Core.MsBuild.VersioningProject.Settings
{
    using Microsoft.Build.Evaluation;

    public class DefaultMsBuildProjectSaver : IMsBuildProjectSaver
    {
        public void Save(Project project)
        {
            project.Save();
        }
    }
}
