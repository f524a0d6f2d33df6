/*
 * Declares New-DlmManualDatabaseSchemaValidation, which takes a non-null path string from the
 * pipeline or first position, checks it with the path validation attribute, and declares IProject
 * output.
 */
using System.Management.Automation;
using ZalriLio.DLMAutomation.Compare.Domain.Projects;
using ZalriLio.DLMAutomation.PowerShell.Validation;

namespace ZalriLio.DLMAutomation.PowerShell.Commands
{
    [Cmdlet(VerbsCommon.New, "DlmManualDatabaseSchemaValidation")]
    [OutputType(typeof(IProject))]
    public class NewDlmManualDatabaseSchemaValidationCommand : DlmAutomationCommandBase<NewDlmManualDatabaseSchemaValidationCommand, NewDlmManualDatabaseSchemaValidationCommandImpl>
    {
        [ValidatePath]
        [ValidateNotNull]
        [Parameter(Mandatory = true, ValueFromPipeline = true, Position = 0)]
        public string InputObject { get; set; }
    }
}
