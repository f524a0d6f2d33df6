/*
 * Holds the two log lines for a deployment, the text shown before it and the text after it;
 * Success may be null.
 */
namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.Logging
{
    public sealed class ScriptMessages
    {
        public string Pending { get; }
        public string Success { get; }

        public ScriptMessages(string pending, string success)
        {
            Pending = pending;
            Success = success;
        }
    }
}
