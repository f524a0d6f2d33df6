using System;
using System.Management.Automation;

namespace ZalriLio.DLMAutomation.PowerShell.Commands
{
    /// <summary>
    /// Old name kept as an alias; behaviour comes from the base command.
    /// </summary>
    [Cmdlet(VerbsData.Use, Nouns.DatabaseRelease)]
    [OutputType(typeof(void))]
    [Obsolete("'Use-DatabaseRelease' has been renamed '" + VerbsData.Use + "-Dlm" + Nouns.DatabaseRelease + "'.")]
    public class UseDatabaseReleaseCommand : UseDlmDatabaseReleaseCommand
    {}
}
