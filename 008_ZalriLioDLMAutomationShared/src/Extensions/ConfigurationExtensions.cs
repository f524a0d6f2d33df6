/*
 * Reads a typed application setting and quietly falls back to a caller-supplied default whenever
 * the value is absent, blank or unconvertible.
 */
using System;
using System.ComponentModel;
using ZalriLio.DLMAutomation.Shared.OS;

namespace ZalriLio.DLMAutomation.Shared.Extensions
{
    internal static class ConfigurationExtensions
    {
        public static T GetValueOrDefault<T>(this IConfiguration configuration, string key, T defaultValue)
        {
            var setting = configuration.AppSettings[key];
            // A missing key and a whitespace-only value are treated the same way, so "  " never
            // reaches the converter.
            if (setting == null || String.IsNullOrWhiteSpace(setting.Value)) return defaultValue;

            var typeConverter = TypeDescriptor.GetConverter(typeof(T));
            try
            {
                // Converts with the invariant culture, so an int setting of "30" yields 30 on
                // every machine locale.
                return (T) typeConverter.ConvertFromInvariantString(setting.Value);
            }
            catch
            {
                // Any conversion failure is swallowed; for example "abc" read as int returns
                // defaultValue rather than throwing.
                return defaultValue;
            }
        }
    }
}
