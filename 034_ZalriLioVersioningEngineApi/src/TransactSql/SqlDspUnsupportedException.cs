/*
 * Declares an unsealed, serializable exception with the usual four constructors: empty, message
 * only, message plus inner exception, and serialization.
 */
using System;
using System.Runtime.Serialization;

namespace ZalriLio.Versioning.Engine.Api.TransactSql
{
    [Serializable]
    public class SqlDspUnsupportedException : Exception
    {
        public SqlDspUnsupportedException()
        {
        }

        public SqlDspUnsupportedException(string message)
            : base(message)
        {
        }

        public SqlDspUnsupportedException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Protected rather than private, so subclasses can chain to it from their own
        /// serialization constructors.
        /// </summary>
        protected SqlDspUnsupportedException(
            SerializationInfo info,
            StreamingContext context)
            : base(info, context)
        {
        }
    }
}
