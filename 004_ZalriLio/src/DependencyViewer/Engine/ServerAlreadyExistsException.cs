using System;
using System.ComponentModel;

namespace ZalriLio.DependencyViewer.Engine
{
    /// <summary>
    /// The exception that is thrown when a server already exists in the DependencyViewerEngine.
    /// </summary>
    [Serializable, EditorBrowsable(EditorBrowsableState.Never)]
    public class ServerAlreadyExistsException : DependencyViewerEngineException
    {
        internal ServerAlreadyExistsException(string message, IServer server)
            : base(message)
        {
            Server = server;
        }

        /// <summary>
        /// Gets the server that was being added.
        /// </summary>
        public IServer Server { get; private set; }
    }
}
