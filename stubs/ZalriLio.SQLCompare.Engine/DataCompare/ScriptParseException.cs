// Stand-in for the comparison engine's data comparison (SQL Data Compare's engine): a script of a
// scripts folder could not be parsed.
using System;

namespace ZalriLio.SQLCompare.Engine.DataCompare
{
    public class ScriptParseException : Exception
    {
        public ScriptParseException(string message) : base(message)
        {
        }
    }
}
