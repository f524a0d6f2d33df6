/*
 * Debug-only assertion helpers. Every method marked Conditional("DEBUG") is removed from its call
 * sites in builds without the DEBUG symbol, so neither its check nor its arguments are evaluated
 * there. NotReached has no such attribute: it logs an error in every build and does not throw.
 */
using System;
using System.Diagnostics;

namespace ZalriLio.SQLDoc.Engine.ContentRender
{
    public class Aver
    {
        private static readonly log4net.ILog log =
            log4net.LogManager.GetLogger("Asserter");

        [Conditional("DEBUG")]
        public static void True(bool cond)
        {
            if (!cond)
                throw new ArgumentException("cond");
        }

        [Conditional("DEBUG")]
        public static void False(bool cond)
        {
            if (cond)
                throw new ArgumentException("cond");
        }

        /// <summary>
        /// Uses object.Equals, so two nulls count as equal. A mismatch throws
        /// ArgumentOutOfRangeException rather than ArgumentException.
        /// </summary>
        [Conditional("DEBUG")]
        public static void Equal(object expected, object actual)
        {
            if (!object.Equals(expected, actual))
                throw new ArgumentOutOfRangeException();
        }

        [Conditional("DEBUG")]
        public static void True(bool cond, string msg)
        {
            if (!cond)
                throw new ArgumentException(msg, "cond");
        }

        [Conditional("DEBUG")]
        public static void False(bool cond, string msg)
        {
            if (cond)
                throw new ArgumentException(msg, "cond");
        }

        [Conditional("DEBUG")]
        public static void Fail(string message)
        {
        }

        public static void NotReached()
        {
            NotReached("");
        }

        public static void NotReached(string reason)
        {
            var msg = "Unexpected code reached: " + reason;

            log.Error(msg);
        }
    }
}
