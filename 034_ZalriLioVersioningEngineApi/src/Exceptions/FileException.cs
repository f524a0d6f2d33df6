/*
 * Exception for one or more errors tied to files, exposing them as a read-only collection of
 * FileErrorInfo. Constructors that take a single path build a one-item list from the message and
 * that path. The AnonymousFileException overload instead gives each inner error this path. The
 * collection is saved to and restored from serialization data under the key Errors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace ZalriLio.Versioning.Engine.Api.Exceptions
{
    [Serializable]
    public class FileException : Exception
    {
        public FileException(string message, string filePath)
            : base(message)
        {
            Errors = new List<FileErrorInfo> { new FileErrorInfo(filePath, message) };
        }

        public FileException(string message, IReadOnlyCollection<FileErrorInfo> parsingErrors)
            : base(message)
        {
            // Keeps the caller's collection itself rather than a copy.
            Errors = parsingErrors;
        }

        public FileException(string message, Exception e, string filePath)
            : base(message, e)
        {
            Errors = new List<FileErrorInfo> { new FileErrorInfo(filePath, message) };
        }

        public FileException(string message, AnonymousFileException e, string filePath)
            : base(message, e)
        {
            // Example: an inner exception with two errors yields two entries, both with this path;
            // an inner exception with none yields one entry holding this exception's message.
            Errors = e.Errors.Any() ? e.Errors.Select(error => new FileErrorInfo(filePath, error)).ToList() : new List<FileErrorInfo> { new FileErrorInfo(filePath, message) };
        }

        protected FileException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            Errors = (IReadOnlyCollection<FileErrorInfo>) info.GetValue("Errors", typeof(IReadOnlyCollection<FileErrorInfo>));
        }

        public IReadOnlyCollection<FileErrorInfo> Errors { get; }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Errors", Errors, typeof(IReadOnlyCollection<FileErrorInfo>));
            base.GetObjectData(info, context);
        }
    }
}
