using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;

namespace ZalriLio.Shared.OSAbstractions.Process
{
    /// <inheritdoc />
    /// <summary>
    /// Provides an abstraction of the the <see cref="T:System.Diagnostics.Process" /> class
    /// </summary>
    public interface IProcess : IDisposable
    {
        /// <inheritdoc cref="System.Diagnostics.Process.WaitForExit(int)" />
        bool WaitForExit(TimeSpan timeout);

        /// <inheritdoc cref="System.Diagnostics.Process.Kill()" />
        void Kill();

        /// <inheritdoc cref="System.Diagnostics.Process.ExitCode" />
        int ExitCode { get; }

        /// <inheritdoc cref="System.Diagnostics.Process.StandardInput" />
        StreamWriter StandardInput { get; }

        /// <inheritdoc cref="System.Diagnostics.Process.StandardOutput" />
        TextReader StandardOutput { get; }

        /// <inheritdoc cref="System.Diagnostics.Process.StandardError" />
        TextReader StandardError { get; }

        /// <inheritdoc cref="System.Diagnostics.Process.ProcessName" />
        string ProcessName { get; }
    }

    /// <summary>
    /// Provides an abstraction of the <see cref="System.Diagnostics.Process" /> factory methods
    /// to additionally provide instances of <see cref="IProcess"/>
    /// </summary>
    public interface IProcessFactory
    {
        /// <inheritdoc cref="System.Diagnostics.Process.Start(ProcessStartInfo)" />
        IProcess Start(ProcessStartInfo processStartInfo);

        /// <inheritdoc cref="System.Diagnostics.Process.GetCurrentProcess"/>
        IProcess GetCurrentProcess();
    }

    /// <summary>
    /// Provides a wrapping of an instance of <see cref="System.Diagnostics.Process" />
    /// to make it available through an <see cref="IProcess" /> interface
    /// </summary>
    [ExcludeFromCodeCoverage]
    public sealed class Process : IProcess
    {
        readonly System.Diagnostics.Process _proxy;

        public Process(System.Diagnostics.Process proxy)
        {
            // A null process is refused at construction so every member can use the wrapped
            // process without checks.
            _proxy = proxy ?? throw new ArgumentNullException(nameof(proxy));
        }

        public bool WaitForExit(TimeSpan timeout)
        {
            // The timeout is cut to whole milliseconds and cast to int, so fractions are dropped;
            // for example 1.9 ms waits 1 ms.
            return _proxy.WaitForExit((int)timeout.TotalMilliseconds);
        }

        public void Kill()
        {
            try
            {
                // The standard library throws InvalidOperationException when the process has
                // already exited or has no process attached.
                _proxy.Kill();
            }
            catch (InvalidOperationException)
            {
                // If the process has already been killed, don't worry too much, just carry on.
            }
        }

        public int ExitCode => _proxy.ExitCode;
        public StreamWriter StandardInput => _proxy.StandardInput;
        public TextReader StandardOutput => _proxy.StandardOutput;
        public TextReader StandardError => _proxy.StandardError;
        public string ProcessName => _proxy.ProcessName;

        public void Dispose()
        {
            // Only the handle and its resources are released; the running process is left alone,
            // so Kill must be called first to stop it.
            _proxy.Dispose();
        }
    }

    /// <summary>
    /// Provides a wrapping of the factory methods on <see cref="System.Diagnostics.Process" />
    /// to make it available through a factory instance that produces wrapped processes as an <see cref="IProcess" />
    /// </summary>
    [ExcludeFromCodeCoverage]
    public sealed class ProcessFactory : IProcessFactory
    {
        public IProcess Start(ProcessStartInfo processStartInfo)
        {
            // Process.Start can return null when no new process was started, and the constructor
            // then throws ArgumentNullException.
            return new Process(System.Diagnostics.Process.Start(processStartInfo));
        }

        public IProcess GetCurrentProcess()
        {
            // The current process is wrapped like any other, so disposing it frees only the
            // handle.
            return new Process(System.Diagnostics.Process.GetCurrentProcess());
        }
    }
}
