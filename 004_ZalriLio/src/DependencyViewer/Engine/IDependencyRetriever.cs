/*
 * Dependency lookup by DependencyViewerID, shared by INetwork, IServer and IDatabase.
 */
namespace ZalriLio.DependencyViewer.Engine
{
    public interface IDependencyRetriever
    {
        IDependency GetDependencyByDependencyViewerID(long id);
    }
}
