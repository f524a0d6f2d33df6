using ZalriLio.DLMAutomation.Compare.Domain.Projects;

namespace ZalriLio.DLMAutomation.Compare.Projects
{
    public interface IProjectFactory
    {

        /// <summary>
        /// Creates an IProjectPath based on the contents of the given path.  Based on the contents, a project path may not always be created.
        /// </summary>
        /// <param name="path">The path to create the project from</param>
        IProjectPath CreateFromPath (string path);

        /// <summary>
        /// Builds a project from the files in folderPath.
        /// </summary>
        ZalrilioDatabaseProject CreateZalrilioDatabaseProject (string folderPath);
    }
}
