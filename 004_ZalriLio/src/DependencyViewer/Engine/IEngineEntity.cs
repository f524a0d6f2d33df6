namespace ZalriLio.DependencyViewer.Engine
{
    /// <summary>
    /// Provides basic information about an entity within the DependencyViewerEngine.
    /// </summary>
    public interface IEngineEntity
    {
        /// <summary>
        /// An ID for this object representing the unique object. This may be compared by 
        /// the equality operator, and used as a hashtable/dictionary key, so that
        /// two objects representing the same database object may see if they 
        /// each represent the same object.
        /// 
        /// Two objects may have the same ID if they are on different databases, so if 
        /// you need to identify a database object, you should use an ID in conjunction 
        /// with the QualifiedName property on IDatabaseObjectWrapper, or the full name of the
        /// object provided by the Source/TargetName properties on the IDependency 
        /// interface.
        /// </summary>
        long DependencyViewerID { get; }
    }
}
