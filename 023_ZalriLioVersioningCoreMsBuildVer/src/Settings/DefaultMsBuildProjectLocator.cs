/*
 * Loads an MSBuild project from a file path into a new ProjectCollection created on every call, so
 * loaded projects share no collection.
 */
using Microsoft.Build.Evaluation;

namespace ZalriLio.Versioning.Core.MsBuild.VersioningProject.Settings
{
    public class DefaultMsBuildProjectLocator : IMsBuildProjectLocator
    {
        public Project GetMsBuildProjectFromPath(string filePath)
        {
            var projCollection = new ProjectCollection();
            return projCollection.LoadProject(filePath);
        }
    }
}
