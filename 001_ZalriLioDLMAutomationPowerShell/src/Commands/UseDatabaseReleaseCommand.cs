/*
 * Keeps the old Use-DatabaseRelease name working as an obsolete alias of Use-DlmDatabaseRelease.
 */
using System;
using System.Management.Automation;

namespace ZalriLio.DLMAutomation.PowerShell.Commands
{
    [Cmdlet(VerbsOther.Use, Nouns.DatabaseRelease)]
    [OutputType(typeof(void))]
    [Obsolete("'Use-DatabaseRelease' has been renamed '" + VerbsOther.Use + "-Dlm" + Nouns.DatabaseRelease + "'.")]
    public class UseDatabaseReleaseCommand : UseDlmDatabaseReleaseCommand
    {}
}
