using System;
using System.Diagnostics.CodeAnalysis;

namespace ZalriLio.Shared.OSAbstractions.Environment
{
    /// <summary>
    /// Defines a interface similar to the one defined in <see cref="System.Environment"/>
    /// </summary>
    public interface IEnvironment
    {
        /// <inheritdoc cref="System.Environment.GetEnvironmentVariable" />
        string GetEnvironmentVariable(string variable);

        ///<inheritdoc cref="System.Environment.OSVersion"/>
        OperatingSystem OSVersion { get; }

        ///<inheritdoc cref="System.Environment.Is64BitOperatingSystem"/>
        bool Is64BitOperatingSystem { get; }

        ///<inheritdoc cref="System.Environment.ProcessorCount"/>
        int ProcessorCount { get; }

        ///<inheritdoc cref="System.Environment.MachineName"/>
        string MachineName { get; }

        ///<inheritdoc cref="System.Environment.Is64BitProcess"/>
        bool Is64BitProcess { get; }
    }

    /// <summary>
    /// Wrapping of <see cref="System.Environment"/> to the <see cref="IEnvironment"/> interface
    /// </summary>
    [ExcludeFromCodeCoverage]
    public sealed class Environment : IEnvironment
    {
        public OperatingSystem OSVersion => System.Environment.OSVersion;

        public bool Is64BitOperatingSystem => System.Environment.Is64BitOperatingSystem;

        public int ProcessorCount => System.Environment.ProcessorCount;

        public string MachineName => System.Environment.MachineName;

        public bool Is64BitProcess => System.Environment.Is64BitProcess;

        public string GetEnvironmentVariable(string variable)
        {
            // Returns null when the variable is not set, so callers must handle null and not count
            // on an empty string.
            return System.Environment.GetEnvironmentVariable(variable);
        }
    }
}
