/*
 * Exception for errors found before they are tied to a file, carrying a read-only collection of
 * AnonymousFileErrorInfo. The message-only constructor leaves the collection empty, and
 * FileException checks for that when it wraps this exception and adds the path. The collection is
 * written to and read back from serialization data under the key Errors.
 */
using ZalriLio.Versioning.Engine.Api.VersioningProject;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace ZalriLio.Versioning.Engine.Api.Exceptions
{
    [Serializable]
    public class AnonymousFileException : Exception
    {
        public AnonymousFileException(string message)
            : base(message)
        {
            Errors = new List<AnonymousFileErrorInfo>();
        }

        public AnonymousFileException(string message, IEnumerable<AnonymousFileErrorInfo> parsingErrors)
            : base(message)
        {
            // Copies the sequence into a list, so later changes to the source sequence do not show
            // here; a null sequence makes ToList throw.
            Errors = parsingErrors.ToList();
        }

        protected AnonymousFileException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            Errors = (IReadOnlyCollection<AnonymousFileErrorInfo>) info.GetValue("Errors", typeof(IReadOnlyCollection<AnonymousFileErrorInfo>));
        }

        public IReadOnlyCollection<AnonymousFileErrorInfo> Errors { get; }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Errors", Errors, typeof(IReadOnlyCollection<AnonymousFileErrorInfo>));
            base.GetObjectData(info, context);
        }
    }
}
