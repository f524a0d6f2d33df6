/*
 * Top-level container of servers, with ID-based object and dependency lookup and the staged load,
 * resolve and save operations.
 */
namespace ZalriLio.DependencyViewer.Engine
{
    public interface INetwork : 
        IDatabaseObjectWrapperRetriever, 
        IDependencyLoader,
        IDependencyRetriever
    {
        Servers Servers { get; }
        IServer CreateServer(ConnectionProperties conn);
        IServer CreateAndAddServer(ConnectionProperties conn);
    }
}
