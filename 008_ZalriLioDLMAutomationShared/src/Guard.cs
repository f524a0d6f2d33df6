using System;

namespace ZalriLio.DLMAutomation.Shared
{
    /// <summary>
    /// Argument checks at the top of public members: each throws straight away when the caller
    /// broke the rule, naming the argument.
    /// </summary>
    public static class Guard
    {
        public static void ArgumentNotNull(object argument, string argumentName)
        {
            if (argument == null)
            {
                throw new ArgumentNullException(argumentName);
            }
        }

        public static void ArgumentSatisfies(bool condition, string argumentName, string message)
        {
            if (!condition)
            {
                throw new ArgumentException(message, argumentName);
            }
        }
    }
}
