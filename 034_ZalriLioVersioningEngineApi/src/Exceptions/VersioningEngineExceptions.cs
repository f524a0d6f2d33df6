/*
 * Declares two sealed, serializable exception types: the first takes only a message, while the
 * second can also wrap an inner exception so the underlying cause stays attached. Neither adds
 * state beyond what Exception already holds.
 */
using System;
using System.Runtime.Serialization;

namespace ZalriLio.Versioning.Engine.Api.Exceptions
{
    [Serializable]
    public sealed class VersioningEngineConfigurationException : Exception
    {
        public VersioningEngineConfigurationException(string message)
            : base(message)
        {
        }


        /// <summary>
        /// Private is enough because the class is sealed; binary deserialization locates this
        /// constructor by reflection to rebuild the message and other Exception state.
        /// </summary>
        private VersioningEngineConfigurationException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }


    [Serializable]
    public sealed class VersioningEngineException : Exception
    {
        public VersioningEngineException(string message)
            : base(message)
        {
        }


        public VersioningEngineException(string message, Exception innerException)
            : base(message, innerException)
        {
        }


        private VersioningEngineException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
