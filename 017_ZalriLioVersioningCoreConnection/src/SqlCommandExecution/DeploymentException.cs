using System;
using System.Collections.Generic;

namespace ZalriLio.Versioning.Core.SqlCommandExecution
{
    /// <summary>
    /// A script could not be run: the server could not be reached, or a batch failed. Message is
    /// the short text; FullMessage adds the server's errors.
    /// </summary>
    public class DeploymentException : Exception
    {
        public DeploymentException(string message)
            : this(message, message, new List<string>())
        {
        }

        public DeploymentException(string message, string fullMessage, IReadOnlyCollection<string> errors, Exception innerException = null)
            : base(message, innerException)
        {
            FullMessage = fullMessage;
            Errors = errors;
        }

        public string FullMessage { get; }

        public IReadOnlyCollection<string> Errors { get; }
    }
}
