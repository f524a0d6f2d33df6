/*
 * Checks a loaded Scripts set against its project. BaselineValidator, one implementation, reports
 * failure by throwing rather than by returning a result.
 */
using ZalriLio.Versioning.Engine.Api.Filesystem;
using ZalriLio.Versioning.Engine.Api.VersioningProject;

namespace ZalriLio.Versioning.Engine.Interaction.ProjectManipulation.MigrationLoad
{
    internal interface IScriptsValidator
    {
        void Validate(ProjectFileSystemInfo projectFileSystemInfo, Scripts scripts);
    }
}
