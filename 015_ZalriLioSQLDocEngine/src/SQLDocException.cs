using System;

namespace ZalriLio.SQLDoc.Engine
{
    /// <summary>
    /// A failure of SQL Doc that its message explains to the user.
    /// </summary>
    [Serializable]
    public class SQLDocException : Exception
    {
        public SQLDocException(string message)
            : base(message)
        {
        }

        public SQLDocException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
