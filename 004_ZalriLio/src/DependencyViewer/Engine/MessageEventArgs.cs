using System;

namespace ZalriLio.DependencyViewer.Engine
{
    /// <summary>
    /// This type supports the ZalriLio.DependencyViewer.Engine infrastructure and is not intended to be used directly from your code.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public class MessageEventArgs : EventArgs
    {
        /// <summary>
        /// Internal, so only this assembly raises message events.
        /// </summary>
        internal MessageEventArgs(Message message)
        {
            Message = message;
        }

        /// <summary>
        /// Message specified in this event.
        /// </summary>
        public Message Message { get; }
    }
}
