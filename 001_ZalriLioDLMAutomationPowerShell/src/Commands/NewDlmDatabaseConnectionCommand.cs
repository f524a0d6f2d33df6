/*
 * Declares the New-DlmDatabaseConnection parameters: server instance and database are required and
 * cannot be empty, while username and password are optional. The paired Impl class builds the
 * connection object from them.
 */
using System.Management.Automation;
using ZalriLio.DLMAutomation.Compare.SchemaSources;

namespace ZalriLio.DLMAutomation.PowerShell.Commands
{
    [Cmdlet(VerbsCommon.New, "DlmDatabaseConnection")]
    [OutputType(typeof(DatabaseConnection))]
    public class NewDlmDatabaseConnectionCommand : DlmAutomationCommandBase<NewDlmDatabaseConnectionCommand, NewDlmDatabaseConnectionCommandImpl>
    {
        [Parameter(Mandatory = true)]
        [ValidateNotNullOrEmpty]
        public string ServerInstance { get; set; }

        [Parameter(Mandatory = true)]
        [ValidateNotNullOrEmpty]
        public string Database { get; set; }

        /// <summary>
        /// Leaving this null or empty makes the implementation use Windows authentication and
        /// ignore Password.
        /// </summary>
        [Parameter(Mandatory = false)]
        public string Username { get; set; }

        [Parameter(Mandatory = false)]
        public string Password { get; set; }
    }
}
