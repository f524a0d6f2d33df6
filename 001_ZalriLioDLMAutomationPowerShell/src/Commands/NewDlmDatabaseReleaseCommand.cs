/*
 * Declares the New-DlmDatabaseRelease parameters. Source and Target are untyped because the
 * implementation parses them: Source as one value and Target as one or more values. The remaining
 * switches and strings are comparison and deployment options passed on to the SQL Source Control
 * release generator. AbortOnWarningLevel sits alone in its own parameter set.
 */
using System.Management.Automation;
using ZalriLio.DLMAutomation.Compare.Domain.BuildArtifacts;
using ZalriLio.DLMAutomation.Compare.Domain.ReleaseArtifacts;
using ZalriLio.DLMAutomation.Shared.Domain;

namespace ZalriLio.DLMAutomation.PowerShell.Commands
{
    [Cmdlet(VerbsCommon.New, "DlmDatabaseRelease")]
    [OutputType(typeof(IReleaseArtifact))]
    public class NewDlmDatabaseReleaseCommand : DlmAutomationCommandBase<NewDlmDatabaseReleaseCommand, NewDlmDatabaseReleaseCommandImpl>
    {
        /// <summary>
        /// Backing field for IgnoreAdditional, which stores the switch unchanged.
        /// </summary>
        private bool _ignoreAdditional;

        /// <summary>
        /// Object-typed, so build artifacts, connections and other schema sources can all bind
        /// here; the Impl decides which generator applies.
        /// </summary>
        [Parameter(Mandatory = true)]
        [ValidateNotNullOrEmpty]
        public object Source { get; set; }

        /// <summary>
        /// May hold several values; the Impl parses it with the plural parser methods.
        /// </summary>
        [Parameter(Mandatory = true)]
        [ValidateNotNullOrEmpty]
        public object Target { get; set; }

        [Parameter(Mandatory = false)]
        public string FilterPath { get; set; }

        [Parameter(Mandatory = false)]
        public SwitchParameter IgnoreStaticData { get; set; }

        [Parameter(Mandatory = false)]
        public string SQLCompareOptions { get; set; }

        [Parameter(Mandatory = false)]
        public SwitchParameter IgnoreAdditional
        {
            get { return _ignoreAdditional; }
            set { _ignoreAdditional = value; }
        }

        [Parameter(Mandatory = false)]
        public TransactionIsolationLevel TransactionIsolationLevel { get; set; }

        [Parameter(Mandatory = false)]
        public SwitchParameter IncludeIdenticalsInReport { get; set; }

        [Parameter(Mandatory = false)]
        public SwitchParameter IgnoreParserErrors { get; set; }

        /// <summary>
        /// Defaults to High when not given.
        /// </summary>
        [Parameter(Mandatory = false, ParameterSetName = "AbortOnWarningLevel")]
        public WarningSeverity AbortOnWarningLevel { get; set; } = WarningSeverity.High;
    }
}
