/*
 * Checks a string parameter with NuGetPackageId.Validate and rethrows any exception as a
 * ValidationMetadataException carrying a user-facing message, with the original kept as the inner
 * exception. Null and non-string arguments are not checked.
 */
using System;
using System.Management.Automation;
using ZalriLio.DLMAutomation.Compare.BuildArtifacts.NuGet;

namespace ZalriLio.DLMAutomation.PowerShell.Validation
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class ValidateNuGetPackageIdAttribute : ValidateArgumentsAttribute
    {
        protected override void Validate(object arguments, EngineIntrinsics engineIntrinsics)
        {
            var packageId = arguments as string;

            if (packageId != null)
            {
                try
                {
                    NuGetPackageId.Validate(packageId);
                }
                catch (Exception ex)
                {
                    throw new ValidationMetadataException(
                        $"'{packageId}' is not a valid NuGet package ID. Package IDs must be a valid NuGet package identifier and must not contain more than 100 characters.", ex);
                }
            }
        }
    }
}
