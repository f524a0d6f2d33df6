/*
 * Immutable holder for a batch's text plus a flag marking batches that only switch context, both
 * fixed at construction.
 */
namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.ScriptTemplate
{
    internal sealed class BatchModel
    {
        public string Contents { get; }

        public bool ContextSwitchingOnly { get; }

        public BatchModel(string contents, bool contextSwitchingOnly)
        {
            Contents = contents;
            ContextSwitchingOnly = contextSwitchingOnly;
        }
    }
}
