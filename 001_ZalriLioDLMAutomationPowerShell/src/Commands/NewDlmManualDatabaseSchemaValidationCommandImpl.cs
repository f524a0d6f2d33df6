/*
 * Runs a manual schema validation on a project folder and writes the resulting project to the
 * pipeline. Process turns InputObject into a folder path through PSPath, using the injected
 * session state, then hands that path to the project validator. A feature-usage event is sent only
 * for ZalrilioDatabaseProject results, and the project is written to the pipeline after that.
 */
using System.Collections.Generic;
using System.Management.Automation;
using ZalriLio.DLMAutomation.Compare.Domain.Projects;
using ZalriLio.DLMAutomation.Compare.SchemaValidation;
using ZalriLio.DLMAutomation.PowerShell.PowershellAbstractions;

namespace ZalriLio.DLMAutomation.PowerShell.Commands
{
    public class NewDlmManualDatabaseSchemaValidationCommandImpl : DlmAutomationCommandImpl<NewDlmManualDatabaseSchemaValidationCommand>
    {
        private readonly ISessionState _sessionState;
        private readonly IProjectValidator _projectValidator;

        public NewDlmManualDatabaseSchemaValidationCommandImpl(
            NewDlmManualDatabaseSchemaValidationCommand cmdlet, CmdletServices services,
            ISessionState sessionState, IProjectValidator projectValidator)
            : base(cmdlet, services)
        {
            _sessionState = sessionState;
            _projectValidator = projectValidator;
        }

        protected override void Process()
        {
            // The parsed PSPath is reduced to its string Value, so the validator only ever
            // receives a plain folder path and never the raw InputObject.
            string projectFolder = PSPath.ParseAndValidateParameterValue(Cmdlet.InputObject, _sessionState).Value;

            var project = _projectValidator.ManualValidateProject(projectFolder);
            // Runs before WriteObject, so the usage event is already sent when the project reaches
            // the next pipeline stage.
            SendAdditionalFur(project);
            Cmdlet.WriteObject(project);
        }

        private void SendAdditionalFur(IProject project)
        {
            if (project is ZalrilioDatabaseProject)
            {
                // Passes a null property dictionary, so the event carries only its name.
                SendFeatureUsageEvent("zalrilio-database-project-used", default(IDictionary<string, object>));
            }
        }

        /// <summary>
        /// Logs InputObject exactly as it was bound, before it is parsed into a path.
        /// </summary>
        protected internal override IDictionary<string, object> GetAllParametersWithValuesForLogging()
        {
            return new Dictionary<string, object>
            {
                          {"InputObject", Cmdlet.InputObject},
                      };
        }
    }
}
