using System;
using System.ComponentModel;

namespace ZalriLio.DependencyViewer.Engine
{
    /// <summary>
    /// The exception that is thrown when one saved object cannot be loaded; the rest of the file
    /// still loads.
    /// </summary>
    [Serializable, EditorBrowsable(EditorBrowsableState.Never)]
    public class ObjectLoadException : DependencyLoadException
    {
        internal ObjectLoadException(string message)
            : base(message)
        {
        }
    }
}
