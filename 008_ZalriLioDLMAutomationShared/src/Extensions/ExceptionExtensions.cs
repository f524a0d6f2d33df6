/*
 * Attaches a one-line summary of an object's public properties to an exception and later reads it
 * back as a message suffix. AttachLocalArguments stores the summary in Exception.Data under a
 * fixed key. GetLocalArgumentsSuffix then searches the exception and its inner exceptions for that
 * key. Each value is cut at the first line break or after 200 characters.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace ZalriLio.DLMAutomation.Shared.Extensions
{
    public static class ExceptionExtensions
    {
        public static readonly string LocalArgumentsDataKey = "DLMAutomation_LocalArguments";

        public static void AttachLocalArguments(this Exception exception, object properties)
        {
            try
            {
                // Any failure is swallowed here, for example null properties or a property getter
                // that throws, so attaching context never replaces the original exception.
                exception.Data[LocalArgumentsDataKey] = GetPropertiesString(properties);
            }
            catch
            {
                // failed to get properties 
            }
        }

        private static string GetPropertiesString(object properties)
        {
            // For example, an object with properties Path "a" and Count 3 gives "Path = a, Count =
            // 3".
            return string.Join(", ", properties.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance).Select(x => $"{x.Name} = {FormatValue(x.GetValue(properties))}"));
        }

        /// <summary>
        /// The pattern matches, from the start of the string, up to 200 characters that are not CR
        /// or LF.
        /// </summary>
        private static readonly Regex TruncatePattern=new Regex("^[^\\r\\n]{0,200}");
        private static string FormatValue(object value)
        {
            if (value == null)
            {
                return "null";
            }

            var result=value.ToString();
            var truncated = TruncatePattern.Match(result).Value;
            // A shorter match means the value was longer than 200 characters or had a line break.
            // For example, "one\r\ntwo" becomes "one...".
            var isTruncated = (result != truncated);
            return isTruncated? truncated +"..." : result;
        }

        public static string GetLocalArgumentsSuffix(this Exception exception)
        {
            // The walk goes outermost first, so the first exception in the chain that carries
            // arguments wins.
            while (exception != null)
            {
                string localArguments;
                if (exception.TryGetLocalArguments(out localArguments))
                {
                    return Environment.NewLine + "Local parameters [" + localArguments + "]";
                }
                exception = exception.InnerException;
            }
            // Returns an empty string rather than null, so callers can always append the result.
            return "";
        }

        private static bool TryGetLocalArguments(this Exception exception, out string localArguments)
        {
            var dataContainsLocalArguments = false;
            string result = null;
            if (exception.Data.Contains(LocalArgumentsDataKey))
            {
                result = exception.Data[LocalArgumentsDataKey] as string;
                // A key whose value is not a string counts as absent.
                if (result != null) dataContainsLocalArguments = true;
            }

            localArguments = result;
            return dataContainsLocalArguments;
        }
    }
}
