/*
 * Reads a registry value as a yes, no or unknown boolean.
 */
using System;
using ZalriLio.Shared.OSAbstractions.Registry;

namespace ZalriLio.DLMAutomation.Shared.Extensions
{
    public static class RegistryKeyExtensions
    {
        public static bool? GetBoolValue(this IRegistryKey registryKey, string name)
        {
            if (registryKey == null)
            {
                throw new ArgumentNullException("registryKey");
            }

            // Returns null when the value is missing or is not one of the recognised words.
            object valueObject = registryKey.GetValue(name, null);
            if (valueObject == null)
            {
                return null;
            }

            // The text is trimmed and lower-cased first, so " YES " is true and "False" is false.
            // A numeric 1 formats as "1".
            switch (valueObject.ToString().Trim().ToLowerInvariant())
            {
                case "1":
                case "yes":
                case "true":
                    return true;

                case "0":
                case "no":
                case "false":
                    return false;

                default:
                    return null;
            }
        }
    }
}
