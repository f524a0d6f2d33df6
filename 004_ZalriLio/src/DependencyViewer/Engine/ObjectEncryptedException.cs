using System;
using System.ComponentModel;

namespace ZalriLio.DependencyViewer.Engine
{
    /// <summary>
    /// The exception that is thrown when an encrypted object is to be scripted.
    /// </summary>
    [Serializable, EditorBrowsable(EditorBrowsableState.Never)]
    public class ObjectEncryptedException : DependencyViewerEngineException
    {
        internal ObjectEncryptedException(string message, IDatabaseObjectWrapper databaseObject)
            : base(message)
        {
            DatabaseObject = databaseObject;
        }

        /// <summary>
        /// Gets the encrypted object.
        /// </summary>
        public IDatabaseObjectWrapper DatabaseObject { get; private set; }
    }
}
