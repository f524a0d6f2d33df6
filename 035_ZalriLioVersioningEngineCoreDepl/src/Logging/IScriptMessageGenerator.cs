using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.PatchScript;

namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.Logging
{
    /// <summary>
    /// There are two logging levels: Minimal and Verbose. ScriptMessageGenerator determines which messages each level should show.
    /// There are two mechanisms added for this, because certain operations -
    /// specifically DDL processing - are only guaranteed to work on a single database, and thus do not respect the project model,
    /// and thus don't seem to make sense in a verbose script.
    /// </summary>
    public interface IScriptMessageGenerator
    {
        /// <summary>
        /// Selects the messages the script shows at the configured logging level.
        /// </summary>
        ScriptMessages GetOutputMessages(PatchChangeScripts changeScripts);
    }
}
