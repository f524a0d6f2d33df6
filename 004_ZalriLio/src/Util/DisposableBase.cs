using System;

namespace ZalriLio.Util
{
    /// <summary>
    /// Base class for being able to implement <see cref="IDisposable"/>
    /// </summary>
    public abstract class DisposableBase : IDisposable
    {
        string m_ObjectName;

        /// <summary>
        /// Did this object get disposed or not
        /// </summary>
        public bool IsDisposed { get; private set; }

        /// <summary>
        /// Return what to put in the <see cref="ObjectDisposedException"/> so the user knowns which object got disposed
        /// </summary>
        protected string ObjectName
        {
            get
            {
                // A null or empty name falls back to the runtime type, so a subclass reports its
                // own class name rather than DisposableBase.
                if (string.IsNullOrEmpty(m_ObjectName))
                    return this.GetType().Name;
                else
                    return m_ObjectName;
            }
            set
            {
                m_ObjectName = value;
            }
        }

        #region Implementation of IDisposable

        /// <summary>
        /// Call dispose check
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Skipped if Dispose(true) throws, in which case the finalizer still runs later and
            // calls Dispose(false).
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The Dispose(bool disposing) executes in two distinct scenarios.
        /// If disposing equals true, the method has been called directly
        /// or indirectly by a user's code. Managed and unmanaged resources
        /// can be disposed.
        /// If disposing equals false, the method has been called by the 
        /// runtime from inside the finalizer and you should not reference (touch)
        /// other managed objects if disposing is false, as they may already have been
        /// finalized.
        /// The base class implements nothing under disposing == false or true.
        /// However, derived classes should override this method to implement
        /// memory management.
        /// Note that if you override this method with memory dispose specifics,
        /// you should call this base Dispose(bool disposing) version at the end
        /// of your derived version.
        /// </summary>
        /// <param name="disposing">Whether this method has been called directly or indriectly by code</param>
        protected virtual void Dispose(bool disposing)
        {
            // The base keeps no guard against repeated calls, so this runs on every Dispose.
            // Overrides that must release once can test IsDisposed before calling this base
            // version.
            IsDisposed = true;
        }

        /// <summary>
        /// Check to see if this object got disposed,
        /// if it was, throw an exception, don't do anything
        /// </summary>
        protected void CheckDisposed()
        {
            // The exception message carries ObjectName.
            if (IsDisposed)
                throw new ObjectDisposedException(ObjectName);
        }

        /// <summary>
        /// Finalizer Section
        /// The Finalizer is non-deterministic, meaning users cannot specify when
        /// the finalizer is called.
        /// Garbage collection will call this method automatically if the object has <b>not</b>
        /// already been disposed of by directly or indirectly calling the Dispose(disposed) method defined above.
        /// In any class where you have managed and unmanaged resources,
        /// you should defined a destructor and call the Dispose(bool) with false
        /// that will handle releasing the unmanaged resources.
        /// </summary>
        ~DisposableBase()
        {
            // Runs only when Dispose() was never called, because Dispose() suppresses
            // finalization. With disposing false, overrides must not touch other managed objects.
            Dispose(false);
        }
        #endregion
    }
}
