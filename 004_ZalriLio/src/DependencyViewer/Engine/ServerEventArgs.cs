using System;
using System.ComponentModel;

namespace ZalriLio.DependencyViewer.Engine
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class ServerEventArgs : EventArgs
    {
        /// <summary>
        /// The event data only carries the server given here.
        /// </summary>
        internal ServerEventArgs(IServer server)
        {
            Server = server;
        }

        public IServer Server { get; }
    }
}
