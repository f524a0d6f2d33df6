/*
 * Keeps the old New-DatabaseRelease name usable, marked obsolete, by inheriting every parameter
 * and all behaviour from New-DlmDatabaseRelease.
 */
using System;
using System.Management.Automation;
using ZalriLio.DLMAutomation.Compare.Domain.ReleaseArtifacts;

namespace ZalriLio.DLMAutomation.PowerShell.Commands
{
    [Cmdlet(VerbsCommon.New, "DatabaseRelease")]
    [OutputType(typeof(IReleaseArtifact))]
    [Obsolete("'New-DatabaseRelease' has been renamed 'New-DlmDatabaseRelease'.")]
    public class NewDatabaseReleaseCommand : NewDlmDatabaseReleaseCommand
    {
    }
}
