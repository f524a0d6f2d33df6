/*
 * Rejects string parameters that NuGet's SemanticVersion can't parse, or whose pre-release part is
 * longer than 20 characters; null and non-string values pass unchecked.
 */
using System;
using System.Management.Automation;
using NuGet;
using SemanticVersion = NuGet.SemanticVersion;

namespace ZalriLio.DLMAutomation.PowerShell.Validation
{
    /// <summary>
    /// Validates a semantic version
    /// e.g. "1.2.3" or "1.2.3-alpha1" but not "1.2.3.4"
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class ValidateSemanticVersionAttribute : ValidateArgumentsAttribute
    {
        protected override void Validate(object arguments, EngineIntrinsics engineIntrinsics)
        {
            var version = arguments as string;

            if (version != null)
            {
                SemanticVersion semanticVersion;
                if (!SemanticVersion.TryParse(version, out semanticVersion))
                {
                    throw new ValidationMetadataException($"'{version}' is not in a valid NuGet version format (eg 3.2.1, 3.2.1-beta1).");
                }

                // For "1.0.0-beta1" the pre-release part is "beta1", 5 characters, so it passes; a
                // 21-character suffix fails.
                if (semanticVersion.SpecialVersion != null && semanticVersion.SpecialVersion.Length > 20)
                {
                    throw new ValidationMetadataException($"'{version}' is not in a valid NuGet version format (eg 3.2.1, 3.2.1-beta1). The pre-release string must not contain more than 20 characters.");
                }
            }
        }
    }
}
