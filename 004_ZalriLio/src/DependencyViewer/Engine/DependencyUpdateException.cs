using System;
using System.ComponentModel;

namespace ZalriLio.DependencyViewer.Engine
{
    /// <summary>
    /// The exception that is thrown when updating the model from the databases fails.
    /// </summary>
    [Serializable, EditorBrowsable(EditorBrowsableState.Never)]
    public class DependencyUpdateException : DependencyViewerEngineException
    {
        internal DependencyUpdateException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
