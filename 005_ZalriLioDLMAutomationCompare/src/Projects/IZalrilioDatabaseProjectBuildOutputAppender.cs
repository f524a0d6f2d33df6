/*
 * Contract that takes a project path and returns the project with build output added to it.
 */
using ZalriLio.DLMAutomation.Compare.Domain.Projects;

namespace ZalriLio.DLMAutomation.Compare.Projects
{
    internal interface IZalrilioDatabaseProjectBuildOutputAppender
    {
        ZalrilioDatabaseProject AddBuildOutputToProject (ZalrilioDatabaseProjectPath zalrilioDatabaseProjectPath);
    }
}
