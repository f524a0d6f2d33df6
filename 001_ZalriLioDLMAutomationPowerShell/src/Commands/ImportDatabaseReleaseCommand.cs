/*
 * Keeps the old Import-DatabaseRelease cmdlet name working by inheriting every parameter and
 * behaviour from ImportDlmDatabaseReleaseCommand, marked obsolete.
 */
using System;
using System.Management.Automation;
using ZalriLio.DLMAutomation.Compare.Domain.ReleaseArtifacts;

namespace ZalriLio.DLMAutomation.PowerShell.Commands
{
    [Cmdlet(VerbsData.Import, "DatabaseRelease")]
    [OutputType(typeof(IReleaseArtifact))]
    [Obsolete("'Import-DatabaseRelease' has been renamed 'Import-DlmDatabaseRelease'.")]
    public class ImportDatabaseReleaseCommand :ImportDlmDatabaseReleaseCommand
    {
    }
}
