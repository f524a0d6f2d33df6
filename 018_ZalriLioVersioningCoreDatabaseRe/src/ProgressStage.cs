/*
 * Names the stages of a database refresh for progress reporting, each with a Description attribute
 * holding display text, except UpdateProjectFiles, which has none.
 */
namespace ZalriLio.Versioning.Core.DatabaseRefresh
{
    /// <summary>
    /// Members take the default values 0 through 7 in declaration order, so reordering or inserting
    /// a member changes the numeric value of those after it.
    /// </summary>
    public enum ProgressStage
    {
        [System.ComponentModel.Description("Ensuring Shadow database is up-to-date")]
        EnsuringShadowDatabaseUpdated,
        [System.ComponentModel.Description("Comparing Sandbox to Project")]
        ComparingSandboxToProject,
        [System.ComponentModel.Description("Comparing Sandbox to Shadow database")]
        ComparingSandboxToShadow,
        [System.ComponentModel.Description("Pre-synchronization checks")]
        PreSyncCheck,
        [System.ComponentModel.Description("Initializing Project model synchronization")]
        InitProjectSync,
        [System.ComponentModel.Description("Verifying migration script")]
        VerifyMigrationScript,
        UpdateProjectFiles,
        [System.ComponentModel.Description("Updating Offline Schema Model files")]
        UpdateOsmFiles,
    }
}
