using System;

namespace ZalriLio.SQLDoc.Engine
{
    /// <summary>
    /// An output or resource file could not be read or written.
    /// </summary>
    [Serializable]
    public class SQLDocFileAccessException : SQLDocException
    {
        public SQLDocFileAccessException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
