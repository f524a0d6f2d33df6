/*
 * Keeps the old Test-DatabaseConnection name working as an obsolete alias that inherits all
 * behaviour of Test-DlmDatabaseConnection.
 */
using System;
using System.Management.Automation;
using ZalriLio.DLMAutomation.Compare.SchemaSources;

namespace ZalriLio.DLMAutomation.PowerShell.Commands
{
    [Cmdlet(VerbsDiagnostic.Test, Nouns.DatabaseConnection)]
    [OutputType(typeof(DatabaseConnection))]
    [Obsolete("'Test-DatabaseConnection' has been renamed '" + VerbsDiagnostic.Test + "-" + Nouns.DlmPrefix + Nouns.DatabaseConnection + "'.")]
    public class TestDatabaseConnectionCommand : TestDlmDatabaseConnectionCommand
    {
    }
}
