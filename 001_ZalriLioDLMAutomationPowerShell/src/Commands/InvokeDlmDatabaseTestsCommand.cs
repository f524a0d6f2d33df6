/*
 * Declares the parameters of the Invoke-DlmDatabaseTests cmdlet, which writes TestResults to the
 * pipeline. TemporaryDatabaseServer and TemporaryDatabase sit in separate parameter sets, with the
 * server set as the default, so only one can be supplied. The QueryBatchTimeout setter raises
 * IsQueryBatchTimeoutSet, which lets later code tell a value the user supplied from the built-in
 * default.
 */
using System;
using System.Management.Automation;
using ZalriLio.DLMAutomation.Compare.SchemaSources;
using ZalriLio.DLMAutomation.Compare.SchemaTesting;
using ZalriLio.DLMAutomation.PowerShell.PowershellAbstractions;
using ZalriLio.DLMAutomation.PowerShell.Validation;
using Environment = System.Environment;

namespace ZalriLio.DLMAutomation.PowerShell.Commands
{
    [Cmdlet(VerbsLifecycle.Invoke, "DlmDatabaseTests", DefaultParameterSetName = "TemporaryDatabaseServer")]
    [OutputType(typeof(TestResults))]
    public class InvokeDlmDatabaseTestsCommand : DlmAutomationCommandBase<InvokeDlmDatabaseTestsCommand, InvokeDlmDatabaseTestsCommandImpl>
    {
        /// <summary>
        /// False until the QueryBatchTimeout setter runs. Passing the default value explicitly
        /// still sets it to true.
        /// </summary>
        public bool IsQueryBatchTimeoutSet;

        #region InputObject

        [Parameter(Mandatory = true, ValueFromPipeline = true, Position = 0)]
        //  "System.Object" is deliberately not string to avoid PowerShell's built in path resolution 
        //  (we perform both path and wildcard resolution together in the ParsedPSPath)
        [ValidateNotNullOrEmpty]
        public object InputObject { get; set; }

        #endregion

        #region IncludeTestData

        [Parameter(Mandatory = false)]
        public SwitchParameter IncludeTestData { get; set; }

        #endregion

        #region SQLDataGeneratorProject

        [Parameter(Mandatory = false)]
        public string SQLDataGeneratorProject { get; set; }

        #endregion

        #region RunOnly

        [Parameter(Mandatory = false)]
        public string RunOnly { get; set; }

        #endregion

        #region TemporaryDatabaseServer

        [Parameter(Mandatory = false, ParameterSetName = "TemporaryDatabaseServer")]
        public DatabaseServerConnection TemporaryDatabaseServer { get; set; }

        #endregion

        #region TemporaryDatabase

        [Parameter(Mandatory = false, ParameterSetName = "TemporaryDatabase")]
        public DatabaseConnection TemporaryDatabase { get; set; }

        #endregion

        #region SQLCompareOptions

        [Parameter(Mandatory = false)]
        public string SQLCompareOptions { get; set; }

        #endregion

        #region FilterPath

        [Parameter(Mandatory = false)]
        public string FilterPath { get; set; }

        #endregion

        #region QueryBatchTimeout

        [Parameter(Mandatory = false)]
        [ValidateRange(0, int.MaxValue)]
        public int QueryBatchTimeout { get { return _queryBatchTimeout; } set { _queryBatchTimeout = value; IsQueryBatchTimeoutSet = true; } }
        /// <summary>
        /// The initializer supplies the default without going through the setter, so the flag is
        /// not raised.
        /// </summary>
        private int _queryBatchTimeout = CmdletConstants.DefaultQueryBatchTimeout;

        #endregion

        #region IgnoreParserErrors

        [Parameter(Mandatory = false)]
        public SwitchParameter IgnoreParserErrors { get; set; }

        #endregion
    }
}
