/*
 * Declares writing an incremental migration header directly to a TextWriter.
 */
using System.IO;

namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.ScriptTemplate
{
    public interface IIncrementalMigrationHeaderAppender
    {
        void WriteIncrementalMigrationHeader(TextWriter textWriter);
    }
}
