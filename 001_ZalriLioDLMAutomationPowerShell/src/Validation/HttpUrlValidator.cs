/*
 * Parses a string as an absolute URI and accepts it only when its scheme is HTTP or HTTPS,
 * compared case-insensitively. Every failure is a ValidationMetadataException, so validation
 * attributes can throw it directly during argument binding.
 */
using System;
using System.Linq;
using System.Management.Automation;

namespace ZalriLio.DLMAutomation.PowerShell.Validation
{
    public class HttpUrlValidator
    {
        private static readonly string[] ValidSchemas = new[] { "HTTP", "HTTPS" };

        public static Uri Validate(string urlString)
        {
            if (urlString == null)
                throw new ValidationMetadataException("ArgumentIsEmpty");

            Uri url;
            // Relative URLs such as "feed/api" fail here.
            if (!Uri.TryCreate(urlString, UriKind.Absolute, out url))
                throw new ValidationMetadataException("The given URL is not in a valid format.");

            if (!ValidSchemas.Any(validSchema => url.Scheme.Equals(validSchema, StringComparison.InvariantCultureIgnoreCase)))
                throw new ValidationMetadataException(
                    $"The given URL schema ({url.Scheme}) is not supported. Supported URL schemas: {string.Join(", ", ValidSchemas)}");

            return url;
        }
    }
}
