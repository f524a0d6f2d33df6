/*
 * Keeps the old Export-DatabaseRelease cmdlet name working as an obsolete subclass that adds
 * nothing to ExportDlmDatabaseReleaseCommand.
 */
using System;
using System.Management.Automation;

namespace ZalriLio.DLMAutomation.PowerShell.Commands
{
    [Cmdlet(VerbsData.Export, "DatabaseRelease")]
    [OutputType(typeof(void))]
    [Obsolete("'Export-DatabaseRelease' has been renamed 'Export-DlmDatabaseRelease'.")]
    public class ExportDatabaseReleaseCommand : ExportDlmDatabaseReleaseCommand
    {
    }
}
