/*
 * Holds the template names for fragments shared across script kinds. The renderers pass these
 * names to the template library when fetching a template from a group. The names cover the
 * baseline, migration and programmable object bodies, preamble and footer, transaction begin and
 * commit, pre- and post-scripts, and internal table setup.
 */
namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.ScriptTemplate
{
    internal static class ReusableScriptFragmentPaths
    {
        public const string Baseline = "Baseline";
        public const string CreateDatabase = "CreateDatabase";
        public const string DatabaseCheck = "DatabaseCheck";
        public const string Footer = "Footer";
        public const string MarkAsDeployed = "MarkAsDeployed";
        public const string Migration = "Migration";
        public const string PostScripts = "PostScripts";
        public const string Preamble = "Preamble";
        public const string PreScripts = "PreScripts";
        public const string Print = "Print";
        public const string ProgrammableObject = "ProgrammableObject";
        /// <summary>
        /// The value ends in Batch although the constant's name does not, so search by the value
        /// when locating the template.
        /// </summary>
        public const string ResetExecutionContext = "ResetExecutionContextBatch";
        /// <summary>
        /// The trailing underscore marks this as a prefix. A suffix must be appended to form a full
        /// template name.
        /// </summary>
        public const string SetUpMigrationLogTablePrefix = "SetUpMigrationLogTable_";
        public const string SetUpSchemaSnapshotTable = "SetUpSchemaSnapshotTable";
        public const string TransactionBegin = "TransactionBegin";
        public const string TransactionCommit = "TransactionCommit";
        public const string TruncateSchemaSnapshotTable = "TruncateSchemaSnapshotTable";
        public const string VariableDefinitions = "VariableDefinitions";
    }
}
