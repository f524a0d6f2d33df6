/*
 * Applies HttpUrlValidator to the parameter's string form, accepting only absolute HTTP or HTTPS
 * URLs; a null argument fails as ArgumentIsEmpty.
 */
using System;
using System.Management.Automation;

namespace ZalriLio.DLMAutomation.PowerShell.Validation
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class ValidateUrlAttribute : ValidateArgumentsAttribute
    {
        protected override void Validate(object arguments, EngineIntrinsics engineIntrinsics)
        {
            HttpUrlValidator.Validate(arguments?.ToString());
        }
    }
}
