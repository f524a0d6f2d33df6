/*
 * Validates a NuGet feed URL parameter through HttpUrlValidator, so a null argument fails as
 * ArgumentIsEmpty, then rejects file URIs.
 */
using System;
using System.Management.Automation;

namespace ZalriLio.DLMAutomation.PowerShell.Validation
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class ValidateNuGetFeedUrlAttribute : ValidateArgumentsAttribute
    {
        protected override void Validate(object arguments, EngineIntrinsics engineIntrinsics)
        {
            var uri = HttpUrlValidator.Validate(arguments?.ToString());

            if (uri.IsFile)
                throw new ValidationMetadataException("This cmdlet doesn't support publishing to a folder. Use the 'Export-DlmDatabasePackage' cmdlet instead.");
        }
    }
}
