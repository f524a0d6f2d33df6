/*
 * Common base of the engine's exceptions: load, update and encrypted-object failures all derive
 * from it, so one catch clause takes them together.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace ZalriLio.DependencyViewer.Engine
{
    /// <summary>
    /// The base of the exceptions that the DependencyViewerEngine throws.
    /// </summary>
    [Serializable, EditorBrowsable(EditorBrowsableState.Never)]
    public class DependencyViewerEngineException : ApplicationException
    {
        public DependencyViewerEngineException()
        {
        }

        public DependencyViewerEngineException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Keeps the underlying failure as InnerException.
        /// </summary>
        public DependencyViewerEngineException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Protected so serializable subclasses such as DependencyLoadException can chain their
        /// serialization constructors to it.
        /// </summary>
        protected DependencyViewerEngineException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
