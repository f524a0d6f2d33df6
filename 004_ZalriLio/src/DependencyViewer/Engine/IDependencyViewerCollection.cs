using System.Collections;

namespace ZalriLio.DependencyViewer.Engine
{
    /// <summary>
    /// A thread safe collection of the engine's model (servers, databases or database objects).
    /// </summary>
    public interface IDependencyViewerCollection : ICollection
    {
    }
}
