/*
 * Builds one DatabaseConnection from the cmdlet parameters and writes it to the pipeline. The work
 * is done in Begin because no parameter takes pipeline input. An empty username means Windows
 * authentication with no credential. Any other username produces a SQL credential whose password
 * is converted to a secure string. The logging dictionary hides the password's value.
 */
using System.Collections.Generic;
using System.Management.Automation;
using ZalriLio.DLMAutomation.Compare.SchemaSources;
using ZalriLio.DLMAutomation.Shared.Extensions;
using ZalriLio.DLMAutomation.Shared.Security;

namespace ZalriLio.DLMAutomation.PowerShell.Commands
{
    public class NewDlmDatabaseConnectionCommandImpl : DlmAutomationCommandImpl<NewDlmDatabaseConnectionCommand>
    {
        public NewDlmDatabaseConnectionCommandImpl(NewDlmDatabaseConnectionCommand cmdlet, CmdletServices services) : base(cmdlet, services)
        {
        }

        protected override void Begin()
        {
            // Both null and "" count as no username.
            var isWindowsAuthentication = string.IsNullOrEmpty(Cmdlet.Username);

            // A password with no username is not an error; the cmdlet only warns before dropping
            // it.
            if (isWindowsAuthentication && !string.IsNullOrEmpty(Cmdlet.Password))
            {
                Log.Warning("A Password has been specified without a Username. Windows Authentication will be applied and the Password will be ignored.");
            }

            // A missing password becomes an empty secure string, so Username "sa" with no Password
            // still yields a SQLCredential.
            var credentials = isWindowsAuthentication
                                  ? null
                                  : new SQLCredential(Cmdlet.Username, (Cmdlet.Password ?? "").ConvertToSecureString());

            var databaseConnection = new DatabaseConnection(Cmdlet.ServerInstance, Cmdlet.Database, credentials);

            Cmdlet.WriteObject(databaseConnection);
        }

        protected internal override IDictionary<string, object> GetAllParametersWithValuesForLogging()
        {
            return new Dictionary<string, object>
                       {{"ServerInstance", Cmdlet.ServerInstance},
                           {"Database", Cmdlet.Database},
                           {"Username", Cmdlet.Username},
                           {"Password", Cmdlet.Password != null ? "********" : null}};
        }
    }
}
