/*
 * Exception for a failed object or dependency load, catchable as DependencyViewerEngineException;
 * ObjectLoadException derives from it, so catching this type also catches single-object failures.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace ZalriLio.DependencyViewer.Engine
{
    /// <summary>
    /// The exception that is thrown when loading objects or dependencies fails.
    /// </summary>
    [Serializable, EditorBrowsable(EditorBrowsableState.Never)]
    public class DependencyLoadException : DependencyViewerEngineException
    {
        public DependencyLoadException()
        {
        }

        public DependencyLoadException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Keeps the underlying failure as InnerException.
        /// </summary>
        public DependencyLoadException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Lets the serializable exception be rebuilt from serialized data; it adds no fields, so
        /// the base restores everything.
        /// </summary>
        protected DependencyLoadException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
