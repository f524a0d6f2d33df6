/*
 * Defines a sealed exception for SQL parsing failures that may carry error details and hands every
 * constructor's arguments straight to its base type.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using ZalriLio.Versioning.Engine.Api.Exceptions;

namespace ZalriLio.Versioning.Engine.Core.TransactSqlValidation.Parsing
{
    [Serializable]
    public sealed class SqlParsingException : AnonymousFileException
    {
        public SqlParsingException(string message)
            : base(message)
        {
        }

        public SqlParsingException(string message, IEnumerable<AnonymousFileErrorInfo> parsingErrors)
            : base(message, parsingErrors)
        {
        }

        /// <summary>
        /// Private constructor used when the exception is deserialized, which the Serializable
        /// attribute allows; the base type restores the saved state.
        /// </summary>
        SqlParsingException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
