namespace ZalriLio.SQLLighthouse.WebServer.ApiClient
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.Http.Headers;

    public static class ContentDispositionHeaderValueExtensions
    {
        public static void AddParameter(this ContentDispositionHeaderValue headerValue, string name, string value)
        {
            // Escape values to ensure these are safe to transmit.  On the receiving side, these must be unescaped.
            headerValue.Parameters.Add(
                // ReSharper disable once PossibleNullReferenceException
                new NameValueHeaderValue(name, Uri.EscapeDataString(value)));
        }

        /// <summary>
        /// Yields every value stored under the name, in header order, and yields nothing when the
        /// name is absent. Name matching is case-sensitive.
        /// </summary>
        public static IEnumerable<string> GetParameters(this ContentDispositionHeaderValue headerValue, string name)
        {
            // ReSharper disable once PossibleNullReferenceException
            return headerValue.Parameters.Where(nameValueHeaderValue => nameValueHeaderValue.Name == name)
                                         .Select(nameValueHeaderValue =>
                                             // As these strings are escaped on the sending side, unescape them here.
                                             Uri.UnescapeDataString(nameValueHeaderValue.Value));
        }
    }
}
