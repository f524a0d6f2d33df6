/*
 * A sealed, serializable exception derived from FileException that passes a message, an inner
 * exception and a file path to its base.
 */
using System;
using ZalriLio.Versioning.Engine.Api.Exceptions;

namespace ZalriLio.Versioning.Engine.Core.Filesystem.Metadata
{
    [Serializable]
    public sealed class MigrationMetadataNoValidIdFileException : FileException
    {
        /// <summary>
        /// The cause comes in e and the affected path in filePath, and both go to FileException
        /// unchanged.
        /// </summary>
        internal MigrationMetadataNoValidIdFileException(string message, Exception e, string filePath)
            : base(message, e, filePath)
        {
        }

        private MigrationMetadataNoValidIdFileException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}
