/*
 * Declares how the change-script batches of a patch script are generated and written to a
 * TextWriter.
 */
using System.IO;
using Antlr4.StringTemplate;

namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.PatchScript
{
    internal interface IPatchChangeScriptWriter
    {
        void GenerateBatchesAndWriteToStream(TextWriter textWriter, TemplateGroup templateGroup,
            PatchScriptGenerationInfo<PatchScriptPreambleInfo> scriptGenerationInfo);
    }
}
