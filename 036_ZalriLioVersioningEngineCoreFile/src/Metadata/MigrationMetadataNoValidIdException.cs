/*
 * A sealed, serializable exception that holds only a message string, with no inner exception or
 * file path.
 */
using System;

namespace ZalriLio.Versioning.Engine.Core.Filesystem.Metadata
{
    [Serializable]
    public sealed class MigrationMetadataNoValidIdException : Exception
    {
        public MigrationMetadataNoValidIdException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Used by the serialization runtime to rebuild the exception from stored data.
        /// </summary>
        private MigrationMetadataNoValidIdException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}
