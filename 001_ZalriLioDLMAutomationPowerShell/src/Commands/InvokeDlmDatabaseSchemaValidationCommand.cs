/*
 * Implements the Invoke-DlmDatabaseSchemaValidation cmdlet. For each piped project path, Process
 * resolves the path through PSPath. It combines the temporary-database settings, Compare options,
 * isolation level, filter, timeout and parser-error switch into CreateDatabaseParameters, and asks
 * the project validator to validate the project. The validated IProject is written to the pipeline
 * after an extra usage event is considered. Two parameter sets, TemporaryDatabaseServer (the
 * default) and TemporaryDatabase, keep the two temporary-connection parameters from being supplied
 * together.
 */
namespace ZalriLio.DLMAutomation.PowerShell.Commands
{
    using System.Collections.Generic;
    using System.Management.Automation;
    using Compare.SchemaSources;
    using Compare.Projects;
    using Compare.SchemaValidation;
    using PowershellAbstractions;
    using Shared.Domain;
    using Validation;
    using Compare.Domain.Projects;

    [Cmdlet(VerbsLifecycle.Invoke, "DlmDatabaseSchemaValidation", DefaultParameterSetName = "TemporaryDatabaseServer")]
    [OutputType(typeof(IProject))]
    public class InvokeDlmDatabaseSchemaValidationCommand : DlmAutomationCommandBase<InvokeDlmDatabaseSchemaValidationCommand, InvokeDlmDatabaseSchemaValidationCommandImpl>
    {
        public InvokeDlmDatabaseSchemaValidationCommand()
        {
            // Set before parameter binding, so an omitted QueryBatchTimeout keeps the shared
            // default rather than 0. A value the user supplies overwrites it.
            QueryBatchTimeout = CmdletConstants.DefaultQueryBatchTimeout;
        }

        /// <summary>
        /// Pipeline-bound, so a stream of project paths is validated one by one, each producing its
        /// own IProject.
        /// </summary>
        [Parameter(Mandatory = true, ValueFromPipeline = true, Position = 0)]
        //  "System.String" to avoid PowerShell's built in path resolution (we perform both path and wildcard resolution together in the ParsedPSPath)
        [ValidatePath]
        [ValidateNotNull]
        public string InputObject { get; set; }

        /// <summary>
        /// Belongs only to the default set; it may also be left null, in which case both
        /// connections reach CreateDatabaseParameters as null.
        /// </summary>
        [Parameter(Mandatory = false, ParameterSetName = "TemporaryDatabaseServer")]
        public DatabaseServerConnection TemporaryDatabaseServer { get; set; }

        /// <summary>
        /// Choosing this parameter selects the TemporaryDatabase set, which excludes
        /// TemporaryDatabaseServer.
        /// </summary>
        [Parameter(Mandatory = false, ParameterSetName = "TemporaryDatabase")]
        public DatabaseConnection TemporaryDatabase { get; set; }

        [Parameter(Mandatory = false)]
        public string SQLCompareOptions { get; set; }

        [Parameter(Mandatory = false)]
        public TransactionIsolationLevel TransactionIsolationLevel { get; set; }

        [Parameter(Mandatory = false)]
        public string FilterPath { get; set; }

        [Parameter(Mandatory = false)]
        [ValidateRange(0, int.MaxValue)]
        public int QueryBatchTimeout { get; set; }

        [Parameter(Mandatory = false)]
        public SwitchParameter IgnoreParserErrors { get; set; }
    }

    public class InvokeDlmDatabaseSchemaValidationCommandImpl : DlmAutomationCommandImpl<InvokeDlmDatabaseSchemaValidationCommand>
    {
        private readonly IProjectValidator _projectValidator;
        private readonly ISessionState _sessionState;

        public InvokeDlmDatabaseSchemaValidationCommandImpl(InvokeDlmDatabaseSchemaValidationCommand cmdlet, CmdletServices services,
            IProjectValidator projectValidator, ISessionState sessionState)
            : base(cmdlet, services)
        {
            _projectValidator = projectValidator; 
            _sessionState = sessionState;
        }

        protected override void Process()
        {
            var projectPath = PSPath.ParseAndValidateParameterValue(Cmdlet.InputObject, _sessionState).Value;
            // Both connection values are passed; at most one can be non-null because the parameter
            // sets exclude each other.
            var createDatabaseParameters =
                new CreateDatabaseParameters(Cmdlet.TemporaryDatabaseServer, Cmdlet.TemporaryDatabase,
                    Cmdlet.SQLCompareOptions, Cmdlet.TransactionIsolationLevel, Cmdlet.FilterPath, Cmdlet.QueryBatchTimeout, 
                    Cmdlet.IgnoreParserErrors.IsPresent);

            var result = _projectValidator.ValidateProject(projectPath, createDatabaseParameters);

            // The usage event is sent before the result is written, so it is recorded even if a
            // later pipeline stage fails.
            SendAdditionalFur(result);
            Cmdlet.WriteObject(result);
        }

        private void SendAdditionalFur(IProject project)
        {
            // Only projects of this concrete type trigger the extra event; any other IProject
            // sends nothing.
            if (project is ZalrilioDatabaseProject)
            {
                SendFeatureUsageEvent("zalrilio-database-project-used", null);
            }
        }

        protected internal override IDictionary<string, object> GetAllParametersWithValuesForLogging()
        {
            return new Dictionary<string, object>
            {
                {"InputObject", Cmdlet.InputObject},
                {"TemporaryDatabaseServer", Cmdlet.TemporaryDatabaseServer == null ? null : Cmdlet.TemporaryDatabaseServer.ConnectionString},
                {"TemporaryDatabase", Cmdlet.TemporaryDatabase == null ? null : Cmdlet.TemporaryDatabase.ConnectionString},
                {"SQLCompareOptions", Cmdlet.SQLCompareOptions},
                {"TransactionIsolationLevel", Cmdlet.TransactionIsolationLevel},
                {"FilterPath", Cmdlet.FilterPath},
                {"QueryBatchTimeout", Cmdlet.QueryBatchTimeout },
                {"IgnoreParserErrors", Cmdlet.IgnoreParserErrors.IsPresent },
            };
        }

        protected override IDictionary<string, object> GetFURProperties()
        {
            return new Dictionary<string, object>
            {
                {"Server Type", ServerTypeIdentifier.GetServerType(Cmdlet.TemporaryDatabaseServer, Cmdlet.TemporaryDatabase)},
                {"Explicit Database", Cmdlet.TemporaryDatabase != null},
                {"sql_compare_options", Cmdlet.SQLCompareOptions},
                {"Filter Path", Cmdlet.FilterPath != null}
            };
        }
    }
}
