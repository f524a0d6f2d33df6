namespace ZalriLio.DependencyViewer.Engine
{
    /// <summary>
    /// Provides operations for obtaining an unresolved object references database given
    /// a particular object implementing the interface. Classes implementing this interface
    /// are DependencyViewerEngine.Network, DependencyViewerEngine.Server and DependencyViewerEngine.Database.
    /// </summary>
    internal interface IUnresolvedObjectStoreProvider
    {
        /// <summary>
        /// Returns a database containing all unresolved references for the object which
        /// implements IUnresolvedDependencyStoreProvider.
        /// </summary>
        /// <returns>
        /// Unresolved object references database containing unresolved references defined
        /// by objects of the type of the object which implements IUnresolvedObjectStoreProvider.
        /// </returns>
        IUnresolvedObjectStore GetUnresolvedObjectStore();
    }
}
