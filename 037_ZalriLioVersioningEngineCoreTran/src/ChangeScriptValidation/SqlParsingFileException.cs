using System;
using System.Runtime.Serialization;
using ZalriLio.Versioning.Engine.Api.Exceptions;
using ZalriLio.Versioning.Engine.Core.TransactSqlValidation.Parsing;

namespace ZalriLio.Versioning.Engine.Core.TransactSqlValidation.ChangeScriptValidation
{
    /// <summary>
    /// A parsing failure tied to the script's file: each parse error keeps its line and column.
    /// </summary>
    [Serializable]
    public sealed class SqlParsingFileException : FileException
    {
        internal SqlParsingFileException(string message, SqlParsingException e, string filePath)
            : base(message, e, filePath)
        {
        }

        private SqlParsingFileException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
