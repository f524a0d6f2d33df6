/*
 * An exception carrying just a message, marked serializable so instances can be persisted and
 * rebuilt across boundaries.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace ZalriLio.DLMAutomation.Shared.ScriptExecution
{
    [Serializable]
    public class SqlParseException : Exception
    {
        public SqlParseException(string message) : base(message)
        {
        }

        /// <summary>
        /// Rebuilds the exception from serialized data; excluded from coverage measurement.
        /// </summary>
        [ExcludeFromCodeCoverage]
        protected SqlParseException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
