/*
 * Declares the parameters of Sync-DlmDatabaseSchema. Force and AbortOnWarningLevel belong to
 * separate parameter sets, so they cannot be given together. AbortOnWarningLevel is the default
 * set. Source is typed as object and is interpreted later by the Impl's parsers.
 */
using System.Management.Automation;
using ZalriLio.DLMAutomation.Compare.SchemaSources;
using ZalriLio.DLMAutomation.Shared.Domain;

namespace ZalriLio.DLMAutomation.PowerShell.Commands
{
    [Cmdlet(VerbsData.Sync, Nouns.DlmPrefix + Nouns.DatabaseSchema, DefaultParameterSetName = "AbortOnWarningLevel")]
    [OutputType(typeof(Compare.Domain.DatabaseSyncResult))]
    public class SyncDlmDatabaseSchemaCommand : DlmAutomationCommandBase<SyncDlmDatabaseSchemaCommand, SyncDlmDatabaseSchemaCommandImpl>
    {
        /// <summary>
        /// Accepts any object here, and its kind is resolved later by the schema source parser.
        /// </summary>
        [Parameter(Mandatory = true)]
        [ValidateNotNullOrEmpty]
        public object Source { get; set; }

        [Parameter(Mandatory = true)]
        [ValidateNotNullOrEmpty]
        public DatabaseConnection Target { get; set; }

        [Parameter(Mandatory = false)]
        public string FilterPath { get; set; }

        [Parameter(Mandatory = false)]
        public SwitchParameter IgnoreStaticData { get; set; }

        [Parameter(Mandatory = false)]
        public SwitchParameter IgnoreAdditional { get; set; }

        [Parameter(Mandatory = false)]
        public string SQLCompareOptions { get; set; }

        [Parameter(Mandatory = false)]
        public TransactionIsolationLevel TransactionIsolationLevel { get; set; }

        /// <summary>
        /// Zero is allowed. When the parameter is omitted, the int default of 0 is passed to the
        /// synchronizer.
        /// </summary>
        [Parameter(Mandatory = false)]
        [ValidateRange(0, int.MaxValue)]
        public int QueryBatchTimeout { get; set; }

        [Parameter(Mandatory = false, ParameterSetName = "Force")]
        public SwitchParameter Force { get; set; }

        [Parameter(Mandatory = false)]
        public SwitchParameter IgnoreParserErrors { get; set; }

        /// <summary>
        /// Defaults to High, so the sync aborts on high-severity warnings unless the caller lowers
        /// this level or uses Force.
        /// </summary>
        [Parameter(Mandatory = false, ParameterSetName = "AbortOnWarningLevel")]
        public WarningSeverity AbortOnWarningLevel { get; set; } = WarningSeverity.High;
    }
}
