/*
 * Defines the cmdlet that publishes a build artifact to either a NuGet feed or a DLM Dashboard,
 * chosen by parameter set. The command class declares the two parameter sets, NuGet (the default)
 * and DLMDashboard. The Impl class decides which target applies by checking whether
 * DlmDashboardUrl was bound. It validates the chosen URL with HttpUrlValidator before calling the
 * publisher, and reports the chosen target in the FUR properties.
 */
using System.Collections.Generic;
using System.Management.Automation;
using ZalriLio.DLMAutomation.Compare.BuildArtifacts.NuGet.PublishToFeed;
using ZalriLio.DLMAutomation.Compare.Domain.BuildArtifacts;
using ZalriLio.DLMAutomation.PowerShell.Validation;
using ZalriLio.DLMAutomation.Shared;

namespace ZalriLio.DLMAutomation.PowerShell.Commands
{
    [Cmdlet(VerbsData.Publish, Nouns.DlmPrefix + Nouns.DatabasePackage, DefaultParameterSetName = "NuGet")]
    [OutputType(typeof(void))]
    public class PublishDlmDatabasePackageCommand : DlmAutomationCommandBase<PublishDlmDatabasePackageCommand, PublishDlmDatabasePackageCommandImpl>
    {
        /// <summary>
        /// Mandatory in both parameter sets and can arrive from the pipeline, so each piped
        /// artifact is published in turn.
        /// </summary>
        [ValidateNotNull]
        [Parameter(Mandatory = true, ValueFromPipeline = true, Position = 0)]
        public IBuildArtifact InputObject { get; set; }

        /// <summary>
        /// Declared only in the NuGet set, so it stays null whenever DlmDashboardUrl is used.
        /// </summary>
        [ValidateNotNull]
        [ValidateNuGetFeedUrl]
        [Parameter(Mandatory = true, ParameterSetName = "NuGet")]
        public string NuGetFeedUrl { get; set; }

        /// <summary>
        /// Optional, so a null key is passed through to PublishToNuGet when the user omits it.
        /// </summary>
        [Parameter(Mandatory = false, ParameterSetName = "NuGet")]
        public string NuGetApiKey { get; set; }

        /// <summary>
        /// Declared only in the DLMDashboard set, so its presence alone identifies that set.
        /// </summary>
        [ValidateUrl]
        [Parameter(Mandatory = true, ParameterSetName = "DLMDashboard")]
        public string DlmDashboardUrl { get; set; }
    }

    public class PublishDlmDatabasePackageCommandImpl : DlmAutomationCommandImpl<PublishDlmDatabasePackageCommand>
    {
        /// <summary>
        /// Does the actual publishing to either target, and is checked for null in the constructor.
        /// </summary>
        private readonly IBuildArtifactPublisher _buildArtifactPublisher;

        public PublishDlmDatabasePackageCommandImpl(
            PublishDlmDatabasePackageCommand cmdlet, CmdletServices services,
            IBuildArtifactPublisher buildArtifactPublisher)
            : base(cmdlet, services)
        {
            Guard.ArgumentNotNull(buildArtifactPublisher, "buildArtifactPublisher");
            _buildArtifactPublisher = buildArtifactPublisher;
        }

        protected override void Process()
        {
            // A null dashboard URL means the NuGet set was bound, whose mandatory NuGetFeedUrl
            // then holds the target.
            if (Cmdlet.DlmDashboardUrl == null)
            {
                // The attribute validators have already run at binding time, and
                // HttpUrlValidator.Validate produces the value that is passed on to
                // PublishToNuGet.
                var validatedNuGetFeedUrl = HttpUrlValidator.Validate(Cmdlet.NuGetFeedUrl);
                _buildArtifactPublisher.PublishToNuGet(Cmdlet.InputObject, validatedNuGetFeedUrl, Cmdlet.NuGetApiKey);
            }
            else
            {
                var validatedUrl = HttpUrlValidator.Validate(Cmdlet.DlmDashboardUrl);
                _buildArtifactPublisher.PublishToDashboard(Cmdlet.InputObject, validatedUrl);
            }
        }

        /// <summary>
        /// The API key is logged only as a mask, or as null when it was not supplied, so its value
        /// never reaches the log.
        /// </summary>
        protected internal override IDictionary<string, object> GetAllParametersWithValuesForLogging()
        {
            return new Dictionary<string, object>
            {
                {"InputObject", Cmdlet.InputObject},
                {"NuGetFeedUrl", Cmdlet.NuGetFeedUrl},
                {"NuGetApiKey", Cmdlet.NuGetApiKey == null ? null : "********"},
                {"DlmDashboardUrl", Cmdlet.DlmDashboardUrl}
            };
        }

        protected override IDictionary<string, object> GetFURProperties()
        {
            // Uses the same null test as Process, so the reported target always matches the one
            // actually used.
            var publishToValue = Cmdlet.DlmDashboardUrl != null ? "Dlm Dashboard" : "NuGet";

            return new Dictionary<string, object>
                   {
                       {"PublishTo", publishToValue}
                   };
        }
    }
}
