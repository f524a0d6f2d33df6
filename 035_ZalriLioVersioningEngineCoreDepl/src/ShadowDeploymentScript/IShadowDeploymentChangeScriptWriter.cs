using System.IO;
using Antlr4.StringTemplate;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.InternalScripts;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.PatchScript;

namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.ShadowDeploymentScript
{
    /// <summary>
    /// Generates the change scripts for a <see cref="ShadowDeploymentScriptGenerator"/> script.
    /// Unlike the change scripts for a incremental script, these script-once objects are not recorded.
    /// </summary>
    internal interface IShadowDeploymentChangeScriptWriter
    {
        /// <summary>
        /// Writes change scripts for shadow deployment. They use the internal script preamble info,
        /// not the patch preamble info.
        /// </summary>
        void GenerateBatchesAndWriteToStream(TextWriter textWriter, TemplateGroup templateGroup,
            PatchScriptGenerationInfo<InternalScriptPreambleInfo> scriptGenerationInfo);
    }
}
