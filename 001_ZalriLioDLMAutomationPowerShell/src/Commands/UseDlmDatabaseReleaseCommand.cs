/*
 * Declares Use-DlmDatabaseRelease, which deploys a release artifact to a target connection, with
 * switches controlling the schema checks before and after the update.
 */
using System.Management.Automation;
using ZalriLio.DLMAutomation.Compare.Domain.ReleaseArtifacts;
using ZalriLio.DLMAutomation.Compare.SchemaSources;
using ZalriLio.DLMAutomation.Shared.Domain;

namespace ZalriLio.DLMAutomation.PowerShell.Commands
{
    [Cmdlet(VerbsOther.Use, Nouns.DlmPrefix + Nouns.DatabaseRelease)]
    [OutputType(typeof(void))]
    public class UseDlmDatabaseReleaseCommand : DlmAutomationCommandBase<UseDlmDatabaseReleaseCommand, UseDlmDatabaseReleaseCommandImpl>
    {
        public UseDlmDatabaseReleaseCommand()
        {
            // Set in the constructor, before parameter binding, so a value the user supplies
            // overwrites this default.
            QueryBatchTimeout = CmdletConstants.DefaultQueryBatchTimeout;
        }

        [Parameter(Mandatory = true, ValueFromPipeline = true, Position = 0)]
        [ValidateNotNull]
        public IReleaseArtifact InputObject { get; set; }

        [Parameter(Mandatory = true)]
        [ValidateNotNull]
        public DatabaseConnection DeployTo { get; set; }

        [Parameter]
        public SwitchParameter SkipPreUpdateSchemaCheck { get; set; }

        [Parameter]
        public SwitchParameter SkipPostUpdateSchemaCheck { get; set; }

        [Parameter(Mandatory = false)]
        [ValidateRange(0, int.MaxValue)]
        public int QueryBatchTimeout { get; set; }

        [Parameter(Mandatory = false, ParameterSetName = "AbortOnWarningLevel")]
        public WarningSeverity AbortOnWarningLevel { get; set;} = WarningSeverity.None;

        [Parameter]
        public SwitchParameter DisableMonitorAnnotation { get; set; }
    }
}
