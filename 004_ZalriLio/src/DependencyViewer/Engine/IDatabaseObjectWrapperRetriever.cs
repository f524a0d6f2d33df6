namespace ZalriLio.DependencyViewer.Engine
{
    /// <summary>
    /// Looks up a wrapper by its DependencyViewerID; such IDs alone are unique only within one
    /// database.
    /// </summary>
    public interface IDatabaseObjectWrapperRetriever
    {
        /// <summary>
        /// Gets an object wrapper by a supplied DependencyViewerID. 
        /// </summary>
        /// <param name="id">DependencyViewerID of the to-be retrieved object wrapper.</param>
        /// <returns>IDatabaseObjectWrapper instance corresponding to the supplied DependencyViewerID.</returns>
        IDatabaseObjectWrapper GetObjectByDependencyViewerID(long id);
    }
}
