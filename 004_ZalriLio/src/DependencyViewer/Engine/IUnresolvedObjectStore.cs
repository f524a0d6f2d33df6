using System.Collections;

namespace ZalriLio.DependencyViewer.Engine
{
    /// <summary>
    /// Provides operations on a store for unresolved matching database objects.
    /// </summary>
    internal interface IUnresolvedObjectStore : IDatabaseObjectWrapperRetriever
    {
        /// <summary>
        /// Indicates whether this store has an unresolved reference to the 
        /// specified object already stored within it.
        /// </summary>
        /// <param name="qualifiedName">The object name to perform a check for.</param>
        /// <returns>True if the specified object has a unresolved representation 
        /// in this store, false otherwise.</returns>
        bool ContainsUnresolvedObject(DatabaseObjectName qualifiedName);
        /// <summary>
        /// Retrieves an unresolved database object which has a specified database object name. If such an unresolved object does
        /// not exist, a new unresolved object is created (with its <see cref="IDatabaseObjectWrapper.IsUnresolvedReference"/>
        /// property set to true, and its <see cref="IDependencyLoader.LoadStatus"/> property set to <see cref="DependencyLoadStatus.NotLoaded"/>).
        /// </summary>
        /// <param name="qualifiedName">Name of the object to get a matching unresolved 
        /// object wrapper for.</param>
        /// <returns>Instance of an object of a class implementing the IDatabaseObjectWrapper interface,
        /// which represents an unresolved reference to the specified object.</returns>
        IDatabaseObjectWrapper GetUnresolvedObject(DatabaseObjectName qualifiedName);
        /// <summary>
        /// Replaces all references to an object represented by an IDatabaseObjectWrapper instance 
        /// which has the supplied unresolved object as its <see cref="IDependency.Target"/> with a new 
        /// target reference, which is defined by the supplied resolved object. The supplied unresolved
        /// object is also removed from this store.
        /// </summary>
        /// <param name="unresolved">Unresolved object to remove and replace all references to.</param>
        /// <param name="resolved">Object to replace the unresolved references with.</param>
        void Resolve(IDatabaseObjectWrapper unresolved, IDatabaseObjectWrapper resolved);
        /// <summary>
        /// Clears all unresolved objects from this store.
        /// </summary>
        void Clear();
        /// <summary>
        /// Takes a dictionary of referenced objects and removes every entry in it which is also represented
        /// in the unresolved object store. Could be used to obtain a set of unreferenced unresolved references.
        /// </summary>
        /// <param name="referenced">Dictionary of referenced objects; <see cref="DatabaseObjectName"/>
        /// is a valid key.</param>
        void RemoveUnreferenced(IDictionary referenced);
    }
}
