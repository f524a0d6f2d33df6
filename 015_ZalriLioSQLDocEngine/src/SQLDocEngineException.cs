using System;

namespace ZalriLio.SQLDoc.Engine
{
    /// <summary>
    /// The documentation engine met a state it cannot work with.
    /// </summary>
    [Serializable]
    public class SQLDocEngineException : SQLDocException
    {
        public SQLDocEngineException(string message)
            : base(message)
        {
        }

        public SQLDocEngineException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
