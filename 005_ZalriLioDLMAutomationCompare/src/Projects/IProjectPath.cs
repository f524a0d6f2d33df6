/*
 * Minimal project location: just the path string to it.
 */
namespace ZalriLio.DLMAutomation.Compare.Projects
{
    public interface IProjectPath
    {
        string Path { get; }
    }
}
