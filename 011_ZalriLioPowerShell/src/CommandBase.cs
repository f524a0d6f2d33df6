using System;
using System.Diagnostics.CodeAnalysis;
using System.Management.Automation;
using System.Threading;

namespace ZalriLio.PowerShell
{
    /// <summary>
    /// Encapsulates de-coupling of PowerShell cmdlets from command implementations, including the execution scope.
    /// </summary>
    /// <remarks>
    /// The documentation for <see cref="CommandImpl{T}.Cmdlet" /> details why the command implementation
    /// type provided to <see cref="CommandBase{TSelf, TImpl}" /> contains a reference to the cmdlet.
    /// </remarks>
    /// <typeparam name="TSelf">The type of the cmdlet.</typeparam>
    /// <typeparam name="TImpl">The type of the command implementation.</typeparam>
    public abstract class CommandBase<TSelf, TImpl> : PSCmdlet, IDisposable
        where TSelf : CommandBase<TSelf, TImpl>, new()
        where TImpl : CommandImpl<TSelf>
    {
        private object _initializationLock = new object();
        private bool _initialized;
        private object _initializationTarget;
        private Lazy<IServiceProvider> _executionScope;

        /// <summary>
        /// Gets the implementation for the command, if configured.
        /// </summary>
        private TImpl Implementation
        {
            get
            {
                // Null means EnsureInitialized has not run yet; the same exception is raised in
                // that case as after disposal.
                if (_executionScope == null)
                    throw new ObjectDisposedException(GetType().FullName);
                // A scope that cannot supply TImpl yields null here rather than an exception, so
                // callers must handle a null implementation.
                return _executionScope.Value.GetService(typeof(TImpl)) as TImpl;
            }
        }
        /// <summary>
        /// Create the execution scope object for the command.
        /// </summary>
        /// <returns>The new execution scope.</returns>
        /// <remarks>
        /// The execution scope object is used to resolve the command implementation.
        /// This method is called the first time the execution scope needs to be accessed,
        /// typically after the first calls to <see cref="CommandImpl{T}.BeginProcessing" />,
        /// <see cref="CommandImpl{T}.ProcessRecord" />, <see cref="CommandImpl{T}.EndProcessing" />
        /// or <see cref="CommandImpl{T}.StopProcessing" /> occurs.
        /// The execution scope will be disposed when cmdlet processing completes, if it is <see cref="IDisposable" />.
        /// </remarks>
        protected abstract IServiceProvider CreateExecutionScope();
        /// <summary>
        /// Use this method instead of <see cref="PSCmdlet.ThrowTerminatingError"/>.
        /// </summary>
        /// <remarks>
        /// Create a PowerShell-specific exception type and use it to obtain an <see cref="ErrorRecord"/>
        /// in <see cref="CommandImpl{T}.HandleError"/> instead.
        /// </remarks>
        [Obsolete("Create a PowerShell-specific exception type and use it to obtain an ErrorRecord in CommandImpl.HandleError instead.", true)]
        public new void ThrowTerminatingError(ErrorRecord errorRecord)
        {
            // Only reachable through the base class, since the Obsolete error flag stops
            // compilation of direct calls on this type.
            base.ThrowTerminatingError(errorRecord);
        }
        /// <summary>
        /// Get the command implementation that the PowerShell command object was configured to use.
        /// </summary>
        /// <returns>The command implementation that the cmdlet is configured to use.</returns>
        /// <remarks>
        /// This method will trigger execution scope initialization if necessary. It can be used
        /// by custom command base types to get access to the command implementation.
        /// </remarks>
        public TImpl ResolveImplementation()
        {
            EnsureInitialized();
            return Implementation;
        }
        /// <inheritdoc />
        public void Dispose()
        {
            // The scope is disposed only if it was actually created; checking IsValueCreated keeps
            // disposal from building a scope just to throw it away.
            if (_executionScope != null && _executionScope.IsValueCreated && _executionScope.Value is IDisposable disposable)
                disposable.Dispose();

            // The scope is released before Dispose(bool), so overrides must not resolve the
            // implementation; _executionScope stays set, so Implementation still returns the old
            // scope.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Dispose of this command object.
        /// </summary>
        /// <param name="disposing">True from <see cref="Dispose()" />, false from the finalizer.</param>
        /// <remarks>
        /// Dispose of any command-specific resources here. The service/execution scope object
        /// will be disposed separately.
        /// </remarks>
        public virtual void Dispose(bool disposing)
        {
        }
        /// <inheritdoc />
        protected override void BeginProcessing() => DelegateTo(() => ResolveImplementation().BeginProcessing());
        /// <inheritdoc />
        protected override void ProcessRecord() => DelegateTo(() => ResolveImplementation().ProcessRecord());
        /// <inheritdoc />
        protected override void EndProcessing() => DelegateTo(() => ResolveImplementation().EndProcessing());
        /// <inheritdoc />
        protected override void StopProcessing() => DelegateTo(() => ResolveImplementation().StopProcessing());
        private void DelegateTo(Action doImplementation)
        {
            try
            {
                doImplementation();
            }
            catch (PipelineStoppedException)
            {
                // Rethrown untouched so a user stop (including one raised by CheckStopping) ends
                // the pipeline normally instead of being turned into an error record.
                throw;
            }
            catch (Exception exception)
            {
                // Resolving the implementation here can itself throw if the scope was never
                // initialized or was disposed; that exception escapes in place of the original
                // one.
                var errorRecord = Implementation.HandleError(exception);
                if (errorRecord != null)
                    base.ThrowTerminatingError(errorRecord);
                else base.ThrowTerminatingError(new ErrorRecord(exception, "UnhandledException", ErrorCategory.NotSpecified, null));
            }
        }
        private void Initialize()
        {
            // Lazy defers CreateExecutionScope until the implementation is first requested, so a
            // command that never resolves it creates no scope.
            _executionScope = new Lazy<IServiceProvider>(CreateExecutionScope);
        }
        private void EnsureInitialized()
        {
            // Runs Initialize at most once per command object even under concurrent calls; the
            // shared _initialized flag, not the null target, marks completion.
            LazyInitializer.EnsureInitialized(ref _initializationTarget, ref _initialized, ref _initializationLock, () =>
            {
                Initialize();
                // The returned value is stored in _initializationTarget but never read; only the
                // side effect of Initialize matters.
                return null;
            });
        }
    }
}
