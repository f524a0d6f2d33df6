using System;
using System.Diagnostics.CodeAnalysis;
using System.Management.Automation;

namespace ZalriLio.PowerShell
{
    /// <summary>
    /// Base class for executed cmdlet implementation types.
    /// </summary>
    /// <typeparam name="T">The type of cmdlet this command implementation is designed to work with.</typeparam>
    /// <remarks>
    /// The class contains a reference to its cmdlet in order to allow a command implementation to call
    /// <see cref="M:PSCmdlet.WriteObject(object)" />, <see cref="M:PSCmdlet.WriteVerbose(string)" /> etc., as well as
    /// <see cref="M:Cmdlet.ThrowTerminatingError(System.Management.Automation.ErrorRecord)" />.
    /// </remarks>
    public abstract class CommandImpl<T> where T : Cmdlet
    {
        private readonly T _cmdlet;
        /// <summary>
        /// Handles an error, generating the PowerShell error record for it.
        /// </summary>
        /// <param name="exception">The exception that occurred.</param>
        /// <returns>An error record, or null if no error record is available.</returns>
        /// <remarks>
        /// This is included because PowerShell automatically wraps exceptions from cmdlets, but does not
        /// produce proper error records. Furthermore, PowerShell doesn't know how to handle other exceptions
        /// and just throws the original exception on top of an "UnhandledException" message.
        /// </remarks>
        protected internal abstract ErrorRecord HandleError(Exception exception);
        protected CommandImpl(T cmdlet)
        {
            // The reference is needed for all call-backs and the Stopping check, so a missing
            // cmdlet is rejected at construction rather than on first use.
            if (cmdlet == null)
                throw new ArgumentNullException(nameof(cmdlet));

            _cmdlet = cmdlet;
        }
        /// <summary>
        /// Check whether execution has been cancelled, to allow long-running implementations to abort if necessary.
        /// </summary>
        protected void CheckStopping()
        {
            // Stopping becomes true once the user halts the pipeline; throwing
            // PipelineStoppedException lets the cmdlet base rethrow it unchanged rather than
            // report an error.
            if (Cmdlet.Stopping)
                throw new PipelineStoppedException("Pipeline stopped");
        }
        /// <summary>
        /// Gets the actual cmdlet to which this command implementation is bound for call-back purposes.
        /// </summary>
        /// <remarks>
        /// This can be used to call <see cref="M:PSCmdlet.WriteObject(object)" />,
        /// <see cref="M:PSCmdlet.WriteVerbose(string)" /> etc, as well as
        /// <see cref="M:Cmdlet.ThrowTerminatingError(System.Management.Automation.ErrorRecord)" />.
        /// </remarks>
        protected T Cmdlet
        {
            get { return _cmdlet; }
        }
        /// <summary>
        /// The empty lifecycle hooks are defaults; an implementation overrides only the stages it
        /// needs.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public virtual void BeginProcessing() { }
        [ExcludeFromCodeCoverage]
        public virtual void ProcessRecord() { }
        [ExcludeFromCodeCoverage]
        public virtual void EndProcessing() { }
        [ExcludeFromCodeCoverage]
        public virtual void StopProcessing() { }
    }
}
