using System;
using System.Linq;
using ZalriLio.Legacy.ProgressTasks;

namespace ZalriLio.DependencyViewer.Engine
{
    /// <summary>
    /// An ICancellable that scales progress, useful when you have a 'master' operation
    /// that calls sub-operations.
    /// </summary>
    public class ScaledCancellable: ICancellable
    {
        readonly ICancellable m_Underlying;
        readonly double m_Scale;
        readonly int m_MinPercent;
        /// <summary>
        /// Defaults to 100 so the first two constructors clamp at 100 percent.
        /// </summary>
        readonly int m_MaxPercent = 100;

        /// <summary>
        /// Create a new scaled cancellable (ie divides progress reports by a scale, and
        /// passes cancel requests on).
        /// </summary>
        /// <param name="underlying">If this cancellable becomes cancelled, so will this one</param>
        /// <param name="scale">Arbitrary number to scale progress reports by</param>
        public ScaledCancellable(ICancellable underlying, float scale)
        {
            m_Underlying = underlying;
            // float widens to double without loss.
            m_Scale = scale;
        }

        /// <summary>
        /// Create a new scaled cancellable (ie divides progress reports by a scale, and
        /// passes cancel requests on).
        /// </summary>
        /// <param name="underlying">If this cancellable becomes cancelled, so will this one</param>
        /// <param name="scale">Arbitrary number to scale progress reports by</param>
        public ScaledCancellable(ICancellable underlying, float scale, int minPercent)
        {
            m_Underlying = underlying;
            m_Scale = scale;
            // Offset added after scaling, so a sub-task can occupy a slice such as 40 to 100.
            m_MinPercent = minPercent;
        }

        public ScaledCancellable(ICancellable underlying, double scale, int minPercent, int maxPercent)
        {
            m_Underlying = underlying;
            m_Scale = scale;
            m_MinPercent = minPercent;
            m_MaxPercent = maxPercent;
        }

        /// <summary>
        /// Raised to report the progress of a long-running task.
        /// </summary>
        public StatusEventHandler Status
        {
            get { return m_Underlying.Status; }
            // Wraps the handler so every report from the underlying source is scaled first; the
            // getter returns the wrapper, not the value that was set. A null value throws only
            // when a report arrives.
            set { m_Underlying.Status = (s, e) => value(s, Scale(e)); }
        }

        /// <summary>
        /// Cancel the operation.
        /// </summary>
        public void CancelOperation()
        {
            // Cancellation is forwarded unchanged; nothing here records it.
            m_Underlying.CancelOperation();
        }

        /// <summary>
        /// Report an absolute amount of progress out of 100.
        /// </summary>
        /// <param name="args"></param>
        public StatusEventArgs Scale(StatusEventArgs args)
        {
            // -1 means no percentage, so such reports pass through unscaled.
            if(args.Percentage != -1)
            {
                // Cast truncates. Example: 50 * 0.3 = 15, plus min 40 gives 55; 100 * 0.7 + 40 =
                // 110 is clamped to 100.
                int percent = (int)(args.Percentage * m_Scale);
                percent += m_MinPercent;
                // Only an upper bound is applied; a negative scale or min can give values below 0.
                percent = Math.Min(percent, m_MaxPercent);
                // A new args object carries the scaled percentage, so the caller's args stay
                // unchanged.
                return new StatusEventArgs(args.Message, percent);
            }
            return args;
        }
    }

    /// <summary>
    /// The null cancellable.
    /// </summary>
    public class NullCancellable : ICancellable
    {
        public void CancelOperation()
        {
        }

        /// <summary>
        /// Holds whatever handler is assigned but never raises it.
        /// </summary>
        public StatusEventHandler Status { get; set; }
    }
}
