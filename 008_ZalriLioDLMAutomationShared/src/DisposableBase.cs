using System;
using System.Threading;

namespace ZalriLio.DLMAutomation.Shared
{
    /// <summary>
    ///     This class encapsulates the proper idiom for disposing of framework objects in C#. It has an internal counter to allow safe nesting of
    ///     Objects into each other without leaking unmanaged resources.
    ///     Usage (code using idisposable object):
    ///     using (MyDisposableObject x = new MyDisposableObject())
    ///     {
    ///     x.DoSomeThing();
    ///     }
    ///     Overriding DisposableBase:
    ///     Subclasses of this class should call CheckNotDisposed in every public method to throw an ObjectDisposedException if
    ///     trying to acess the object when it has already been disposed.
    ///     To do custom disposing, subclasses should override DisposeManagedResources and DisposeUnmanagedResources.
    ///     DisposeManagedResources will only be called when Dispose() is called in the object's lifetime, as .NET  will make finalised objects sit in the finalisation queue if their resources
    ///     have not already been released manually
    /// </summary>
    public abstract class DisposableBase : IDisposable
    {
        private long _disposedCount; //Minor thread safety issue still present, but better than nothing.

        ~DisposableBase()
        {
            // Passes false because managed objects referenced here may already have been
            // finalised.
            Dispose(false);
        }

        protected void CheckNotDisposed()
        {
            // Interlocked.Read keeps the 64-bit read atomic in 32-bit processes; a count above
            // zero means disposal has at least started.
            if (Interlocked.Read(ref _disposedCount) > 0)
                throw new ObjectDisposedException("This object has been disposed");
        }

        private void Dispose(bool disposing)
        {
            // Increment is atomic, so when Dispose and the finaliser race or Dispose is called
            // twice, only the caller that gets 1 runs cleanup.
            if (Interlocked.Increment(ref _disposedCount) > 1)
                return;
                //We are already disposed. On the second call to this method, the count will be > 1, therefore dispose will have already happened.
            if (disposing)
                DisposeManagedResources();
            DisposeUnmanagedResources(); //If called through GC, only do this.
        }
        protected virtual void DisposeUnmanagedResources()
        {
            //By default, do not dispose of unmanaged resources - GC will do this.
        }
        /// <summary>
        /// This method will only be called when Dispose() is called in the object's lifetime. 
        /// Override this method to dispose of managed resources.
        /// </summary>
        protected abstract void DisposeManagedResources();

        public void Dispose()
        {
            Dispose(true);
            // Runs after cleanup so the finaliser never calls Dispose(false) later and the object
            // skips the finalisation queue.
            GC.SuppressFinalize(this);
        }
    }
}
