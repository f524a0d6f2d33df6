/*
 * Logging contract with detailed, info, warning and error levels; one error overload also takes an
 * exception.
 */
using System;

namespace ZalriLio.Versioning.Engine.Api
{
    public interface ILogger
    {
        void Detailed(string message);

        void Info(string message);

        void Warn(string message);

        void Error(string message);

        void Error(string message, Exception e);
    }
}
