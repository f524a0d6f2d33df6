/*
 * Runs PSPath's resolution and character checks during PowerShell argument binding and discards
 * the result. A non-file-system path raises TerminatingException from SessionStateFacade rather
 * than a validation error.
 */
using System;
using System.Management.Automation;
using ZalriLio.DLMAutomation.PowerShell.PowershellAbstractions;

namespace ZalriLio.DLMAutomation.PowerShell.Validation
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class ValidatePathAttribute : ValidateArgumentsAttribute
    {
        protected override void Validate(object arguments, EngineIntrinsics engineIntrinsics)
        {
            PSPath.ParseAndValidateParameterValue(arguments, new SessionStateFacade(engineIntrinsics));
        }
    }
}
