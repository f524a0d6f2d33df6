/*
 * Validates a database connection without stopping the pipeline. Any validation failure is
 * reported as a non-terminating error through WriteError. The same connection object is then
 * always written to output, whether or not it passed. The caller therefore gets every input back
 * and has to look at the error stream to learn which connections failed.
 */
using System;
using System.Collections.Generic;
using System.Management.Automation;
using ZalriLio.DLMAutomation.Shared;
using ZalriLio.DLMAutomation.Shared.Errors;
using ZalriLio.DLMAutomation.PowerShell.Errors;
using ZalriLio.DLMAutomation.Compare.Validation;

namespace ZalriLio.DLMAutomation.PowerShell.Commands
{
    public class TestDlmDatabaseConnectionCommandImpl : DlmAutomationCommandImpl<TestDlmDatabaseConnectionCommand>
    {
        /// <summary>
        /// Checked for null in the constructor, so Process can call it without checking.
        /// </summary>
        private readonly IDatabaseConnectionValidator _databaseConnectionValidator;

        public TestDlmDatabaseConnectionCommandImpl(IDatabaseConnectionValidator databaseConnectionValidator,
                                                    TestDlmDatabaseConnectionCommand cmdlet, CmdletServices services)
            : base(cmdlet, services)
        {
            Guard.ArgumentNotNull(databaseConnectionValidator, "databaseConnectionValidator");
            _databaseConnectionValidator = databaseConnectionValidator;
        }

        protected override void Process()
        {
            var databaseConnection = Cmdlet.InputObject;
            // Logs the connection through its string form before any check is made.
            Log.Verbose($"Checking connection details for database '{databaseConnection}'");
            try
            {
                _databaseConnectionValidator.Validate(databaseConnection,
                    "InputObject");
            }
            catch (TerminatingException ex)
            {
                var error = ex.ToErrorRecord();
                Cmdlet.WriteError(error);
            }
            catch (Exception ex)
            {
                var error = CoreErrors.DbConnectionUnspecifiedError.ToErrorRecord(ex, databaseConnection, ex,
                    "InputObject");
                Cmdlet.WriteError(error);
            }
            // Runs after either catch as well, so a failing connection is still passed down the
            // pipeline.
            Cmdlet.WriteObject(databaseConnection);
        }
        
        protected internal override IDictionary<string, object> GetAllParametersWithValuesForLogging()
        {
            return new Dictionary<string, object>
                   {
                       {"InputObject", Cmdlet.InputObject}
                   };
        }
    }
}
