using System.IO;
using Antlr4.StringTemplate;

namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.PatchScript
{
    /// <summary>
    /// Contains the part of script generation common to all incremental scripts, namely change scripts, and pre and post scripts.
    /// Does not include the preamble and footer, which has script-dependant content.
    /// </summary>
    internal interface IPatchScriptWriter
    {
        /// <summary>
        /// This writes only the shared body. The caller supplies the preamble and footer.
        /// </summary>
        void WriteScript(TextWriter textWriter, TemplateGroup templateGroup, PatchScriptGenerationInfo<PatchScriptPreambleInfo> scriptGenerationInfo);
    }
}
