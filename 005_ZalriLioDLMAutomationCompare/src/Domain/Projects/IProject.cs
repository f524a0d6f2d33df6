/*
 * Minimal project shape: a name and a project description.
 */
namespace ZalriLio.DLMAutomation.Compare.Domain.Projects
{
    public interface IProject
    {
        string Name { get; }

        string ProjectDescription { get; }
    }
}
