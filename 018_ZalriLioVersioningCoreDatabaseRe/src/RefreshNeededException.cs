/*
 * Serializable custom exception with the standard constructor set, so callers can throw it with or
 * without a message and a wrapped cause.
 */
using System;
using System.Runtime.Serialization;

namespace ZalriLio.Versioning.Core.DatabaseRefresh
{
    [Serializable]
    public class RefreshNeededException : Exception
    {
        public RefreshNeededException()
        {
        }

        public RefreshNeededException(string message) : base(message)
        {
        }

        public RefreshNeededException(string message, Exception inner) : base(message, inner)
        {
        }

        /// <summary>
        /// Used during deserialization to rebuild the exception from its stored data.
        /// </summary>
        protected RefreshNeededException(
            SerializationInfo info,
            StreamingContext context) : base(info, context)
        {
        }
    }
}
