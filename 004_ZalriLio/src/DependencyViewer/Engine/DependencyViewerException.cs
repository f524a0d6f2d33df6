#region
using System;

#endregion

namespace ZalriLio.DependencyViewer.Engine
{
    [Serializable]
    public class DependencyViewerException : ApplicationException
    {
        /// <summary>
        /// Wraps a lower-level failure and keeps it as the inner exception.
        /// </summary>
        public DependencyViewerException(string p_Message, Exception p_InnerException)
            : base(p_Message, p_InnerException)
        {
            
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DependencyViewerException"/> class.
        /// </summary>
        /// <param name="p_Message">The p_ message.</param>
        public DependencyViewerException(string p_Message)
            : base(p_Message)
        {
            
        }
    }
}
