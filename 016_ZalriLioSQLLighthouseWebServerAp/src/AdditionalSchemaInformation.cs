/*
 * Carries an optional package id and version and turns them into a string dictionary under the
 * keys "packageId" and "packageVersion".
 */
using System.Collections.Generic;

namespace ZalriLio.SQLLighthouse.WebServer.ApiClient
{
    public class AdditionalSchemaInformation
    {
        public string PackageId { get; set; }
        public string PackageVersion { get; set; }

        public IDictionary<string, string> ToDictionary()
        {
            var dictionary = new Dictionary<string, string>();
            // Null properties are left out rather than stored as null values, so with neither set
            // the result is empty. Empty strings are kept.
            if (PackageId != null)
            {
                dictionary["packageId"] = PackageId;
            }

            if (PackageVersion != null)
            {
                dictionary["packageVersion"] = PackageVersion;
            }

            return dictionary;
        }
    }
}
