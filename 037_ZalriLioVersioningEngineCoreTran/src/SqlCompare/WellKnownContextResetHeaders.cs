/*
 * Header lines that ContextResetHeaderRemover expects, in order, at the top of a script; each is
 * matched as a line prefix.
 */
namespace ZalriLio.Versioning.Engine.Core.TransactSqlValidation.SqlCompare
{
    internal static class WellKnownContextResetHeaders
    {
        public const string NumericRoundAbortOffHeader = "SET NUMERIC_ROUNDABORT OFF";
        public const string GoStatement = "GO";
        public const string AnsiOptionsHeader = "SET ANSI_PADDING, ANSI_WARNINGS, CONCAT_NULL_YIELDS_NULL, ARITHABORT, QUOTED_IDENTIFIER, ANSI_NULLS ON";
    }
}
