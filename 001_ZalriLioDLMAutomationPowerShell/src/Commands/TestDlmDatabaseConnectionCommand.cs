/*
 * Declares Test-DlmDatabaseConnection, which takes a non-null database connection, positionally or
 * from the pipeline.
 */
using System.Management.Automation;
using ZalriLio.DLMAutomation.Compare.SchemaSources;

namespace ZalriLio.DLMAutomation.PowerShell.Commands
{
    [Cmdlet(VerbsDiagnostic.Test, Nouns.DlmPrefix + Nouns.DatabaseConnection)]
    [OutputType(typeof(DatabaseConnection))]
    public class TestDlmDatabaseConnectionCommand : DlmAutomationCommandBase<TestDlmDatabaseConnectionCommand, TestDlmDatabaseConnectionCommandImpl>
    {
        /// <summary>
        /// Pipeline input allows several connections to be tested in one call, one Process run
        /// each.
        /// </summary>
        [Parameter(Mandatory = true, ValueFromPipeline = true, Position = 0)]
        [ValidateNotNull]
        public DatabaseConnection InputObject { get; set; }
    }
}
