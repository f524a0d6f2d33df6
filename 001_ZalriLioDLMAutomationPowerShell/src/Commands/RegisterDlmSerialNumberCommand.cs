/*
 * Declares the Register-DlmSerialNumber cmdlet, which takes a single serial number string.
 */
using System.Management.Automation;

namespace ZalriLio.DLMAutomation.PowerShell.Commands
{
    [Cmdlet(VerbsLifecycle.Register, Nouns.DlmPrefix + Nouns.SerialNumber)]
    [OutputType(typeof(void))]
    public class RegisterDlmSerialNumberCommand : DlmAutomationCommandBase<RegisterDlmSerialNumberCommand, RegisterDlmSerialNumberCommandImpl>
    {
        /// <summary>
        /// Empty and null strings are rejected at binding, so the Impl never receives a blank
        /// serial.
        /// </summary>
        [Parameter(Mandatory = true, Position = 0, ValueFromPipeline = true)]
        [ValidateNotNullOrEmpty]
        public string InputObject { get; set; }
    }
}
