/*
 * Builds a NuGet package builder from a nuspec template stream and a content folder, supplying the
 * id, version, description and a file wildcard as template properties.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NuGet;
using ZalriLio.DLMAutomation.Shared;
using ZalriLio.Shared.OSAbstractions.Time;

namespace ZalriLio.DLMAutomation.Compare.BuildArtifacts.NuGet
{
    internal class DatabasePackageBuilderProvider : IDatabasePackageBuilderProvider
    {
        private readonly IClock _clock;

        public DatabasePackageBuilderProvider(IClock clock)
        {
            Guard.ArgumentNotNull(clock, "clock");
            _clock = clock;
        }

        public IPackageBuilder GetPackageBuilder(Stream nuspecStream, string packageFolderPath, string packageId, SemanticVersion version, string packageDescription)
        {
            // A blank or whitespace description becomes a sentence stamped with the clock's UTC
            // time, so the package always carries some description text.
            var description = string.IsNullOrWhiteSpace(packageDescription)
                ? $"Database package created at {_clock.GetUtcTime()}"
                : packageDescription;
            // Lookups ignore case, so a template token spelled Version or ID finds these values.
            // packageFolderPath is set to two wildcard segments joined by the platform separator,
            // matching every file in every subfolder. The folder path argument becomes the
            // builder's base path instead.
            var properties = new DictionaryPropertyProvider(new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
                                                            {
                                                                { "version", version.ToString() },
                                                                { "id", packageId },
                                                                { "description", description },
                                                                { "packageFolderPath", Path.Combine("**", "*")}
                                                            });

            // By specifying a property provider, we can add properties to the template (nuspec) and overwrite.
            return new PackageBuilder(nuspecStream, packageFolderPath, properties);
        }

        /// <summary>
        /// Answers template property lookups from a fixed dictionary; a name it does not hold
        /// yields null rather than an exception.
        /// </summary>
        private class DictionaryPropertyProvider : IPropertyProvider
        {
            private readonly IDictionary<string, string> _properties;

            public DictionaryPropertyProvider(IDictionary<string, string> properties)
            {
                _properties = properties;
            }

            public object GetPropertyValue(string propertyName)
            {
                string value;
                return _properties.TryGetValue(propertyName, out value) ? value : null;
            }
        }
    }
}
