// Stand-in for the comparison engine's data comparison (SQL Data Compare's engine): a live
// database could not be connected to.
using System;

namespace ZalriLio.SQLCompare.Engine.DataCompare
{
    public class CannotConnectException : Exception
    {
        public CannotConnectException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
