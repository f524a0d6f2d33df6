/*
 * Keeps the old Register-ZalrilioDlmSerialNumber name working, with an obsolete message pointing
 * to the new cmdlet name.
 */
using System;
using System.Management.Automation;

namespace ZalriLio.DLMAutomation.PowerShell.Commands
{
    [Cmdlet(VerbsLifecycle.Register, Nouns.ZalrilioDlmSerialNumber)]
    [OutputType(typeof(void))]
    [Obsolete("'Register-ZalrilioDlmSerialNumber' has been renamed '"+ VerbsLifecycle.Register + "-" + Nouns.DlmPrefix + Nouns.SerialNumber+"'.")]
    public class RegisterZalrilioDlmSerialNumberCommand : RegisterDlmSerialNumberCommand{}
}
