using System;

namespace ZalriLio.Util
{
    /// <summary>
    /// The exception that is thrown when the code meets a state it was never meant to reach.
    /// </summary>
    [Serializable]
    public class ReallyBadException : Exception
    {
        public ReallyBadException(string message)
            : base(message)
        {
        }
    }
}
