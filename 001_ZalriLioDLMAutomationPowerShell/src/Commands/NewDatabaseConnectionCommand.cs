/*
 * Keeps the old New-DatabaseConnection name usable, marked obsolete, by inheriting every parameter
 * and all behaviour from New-DlmDatabaseConnection.
 */
using System;
using System.Management.Automation;
using ZalriLio.DLMAutomation.Compare.SchemaSources;

namespace ZalriLio.DLMAutomation.PowerShell.Commands
{
    [Cmdlet(VerbsCommon.New, "DatabaseConnection")]
    [OutputType(typeof (DatabaseConnection))]
    [Obsolete("'New-DatabaseConnection' has been renamed 'New-DlmDatabaseConnection'.")]
    public class NewDatabaseConnectionCommand : NewDlmDatabaseConnectionCommand
    {
    }
}
