/*
 * Declares a writer of log messages about patch script generation, given the generation info, the
 * target connection and the output file's full path.
 */
using ZalriLio.Versioning.Core.Connections;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.PatchScript;

namespace ZalriLio.Versioning.Core.DatabaseRefresh
{
    public interface IGeneratePatchScriptLogMessageWriter
    {
        void WriteLogMessagesForPatchScriptGeneration(
            PatchScriptGenerationInfo<PatchScriptPreambleInfo> scriptGenerationInfo,
            DatabaseConnectionInfo targetConnection,
            string outputFileFullPath);
    }
}
