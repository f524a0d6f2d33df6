/*
 * Defines the New-DlmDatabaseDocumentation cmdlet and its implementation. For each project
 * arriving on the pipeline, Process builds CreateDatabaseParameters from the temporary server or
 * database, the filter, parser-error and compare options, and the default query batch timeout. It
 * then asks the validated schema documenter for documentation and writes that SchemaDocumentation
 * out. The temporary server and temporary database sit in separate parameter sets, so a call can
 * give at most one of them.
 */
using System.Collections.Generic;
using System.Management.Automation;
using ZalriLio.DLMAutomation.Compare.Documentation;
using ZalriLio.DLMAutomation.Compare.Domain.Projects;
using ZalriLio.DLMAutomation.Compare.Projects;
using ZalriLio.DLMAutomation.Compare.SchemaSources;
using ZalriLio.DLMAutomation.Shared.Domain;

namespace ZalriLio.DLMAutomation.PowerShell.Commands
{
    /// <summary>
    /// With neither temporary parameter given, the default set lets PowerShell bind without an
    /// ambiguous parameter set error.
    /// </summary>
    [Cmdlet(VerbsCommon.New, "DlmDatabaseDocumentation", DefaultParameterSetName = "TemporaryDatabaseServer")]
    [OutputType(typeof(SchemaDocumentation))]
    public class NewDlmDatabaseDocumentationCommand : DlmAutomationCommandBase<NewDlmDatabaseDocumentationCommand, NewDlmDatabaseDocumentationCommandImpl>
    {
        /// <summary>
        /// The project comes from the pipeline or the first position; Process runs once per bound
        /// project.
        /// </summary>
        [ValidateNotNull]
        [Parameter(Mandatory = true, ValueFromPipeline = true, Position = 0)]
        public IProject InputObject { get; set; }

        /// <summary>
        /// This parameter and TemporaryDatabase belong to different parameter sets, so supplying
        /// both fails at binding.
        /// </summary>
        [Parameter(Mandatory = false, ParameterSetName = "TemporaryDatabaseServer")]
        public DatabaseServerConnection TemporaryDatabaseServer { get; set; }

        [Parameter(Mandatory = false, ParameterSetName = "TemporaryDatabase")]
        public DatabaseConnection TemporaryDatabase { get; set; }

        [Parameter(Mandatory = false)]
        public string FilterPath { get; set; }

        [Parameter(Mandatory = false)]
        public SwitchParameter IgnoreParserErrors { get; set; }

        [Parameter(Mandatory = false)]
        public string SQLCompareOptions { get; set; }
    }

    public class NewDlmDatabaseDocumentationCommandImpl : DlmAutomationCommandImpl<NewDlmDatabaseDocumentationCommand>
    {
        private readonly Compare.Documentation.IValidatedSchemaDocumenter _documenter;

        public NewDlmDatabaseDocumentationCommandImpl(NewDlmDatabaseDocumentationCommand cmdlet,
                                                      CmdletServices services,
                                                      Compare.Documentation.IValidatedSchemaDocumenter documenter)
            : base(cmdlet, services)
        {
            _documenter = documenter;
        }

        protected internal override IDictionary<string, object> GetAllParametersWithValuesForLogging()
        {
            return new Dictionary<string, object>
                       {{"InputObject", Cmdlet.InputObject},
                           {"TemporaryDatabaseServer", Cmdlet.TemporaryDatabaseServer},
                           {"TemporaryDatabase", Cmdlet.TemporaryDatabase},
                           {"FilterPath", Cmdlet.FilterPath},
                           {"IgnoreParserErrors", Cmdlet.IgnoreParserErrors},
                           {"SQLCompareOptions", Cmdlet.SQLCompareOptions}};
        }

        /// <summary>
        /// Name is read from the project with no null check; this relies on ValidateNotNull on
        /// InputObject.
        /// </summary>
        protected override void Process()
        {
            var inputObject = Cmdlet.InputObject;
            var name = inputObject.Name;

            // This cmdlet has no timeout parameter, so the shared default constant is always
            // passed, and `default` fills the fourth argument.
            var createDatabaseParameters = new CreateDatabaseParameters(Cmdlet.TemporaryDatabaseServer,
                                                                        Cmdlet.TemporaryDatabase,
                                                                        Cmdlet.SQLCompareOptions,
                                                                        default,
                                                                        Cmdlet.FilterPath, CmdletConstants.DefaultQueryBatchTimeout,
                                                                        Cmdlet.IgnoreParserErrors);

            // Passes the literal "Server" together with the project's name along with the project
            // and the parameters.
            var documentation = _documenter.Document(inputObject, "Server", name, createDatabaseParameters);
            Cmdlet.WriteObject(documentation);
        }

        /// <summary>
        /// Reports the derived server type and whether an explicit database and filter were given,
        /// never their values.
        /// </summary>
        protected override IDictionary<string, object> GetFURProperties()
        {
            var serverType = ServerTypeIdentifier.GetServerType(Cmdlet.TemporaryDatabaseServer, Cmdlet.TemporaryDatabase);
            return new Dictionary<string, object>
                       {{"Server Type", serverType},
                           {"Explicit Database", Cmdlet.TemporaryDatabase != null},
                           {"Filter Path", Cmdlet.FilterPath != null}
                    };
        }
    }
}
