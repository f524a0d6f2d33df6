/*
 * Implements ILogger with methods that do nothing, so code that requires a logger can run without
 * one. Each call returns at once.
 */
using System;
using ZalriLio.Versioning.Engine.Api;

namespace ZalriLio.Versioning.Core.Infrastructure.Logging
{
    /// <summary>
    /// A logger that drops every message.
    /// </summary>
    public sealed class NullLogger : ILogger
    {
        public void Detailed(string message)
        {
        }

        public void Info(string message)
        {
        }

        public void Warn(string message)
        {
        }

        public void Error(string message)
        {
        }

        /// <summary>
        /// The exception is ignored as well.
        /// </summary>
        public void Error(string message, Exception e)
        {
        }
    }
}
