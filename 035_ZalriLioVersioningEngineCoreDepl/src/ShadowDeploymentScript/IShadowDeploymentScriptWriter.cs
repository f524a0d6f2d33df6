/*
 * Declares how a shadow deployment script is written to a TextWriter. It uses a template group and
 * generation info whose preamble type is the internal script preamble rather than the patch
 * preamble.
 */
using System.IO;
using Antlr4.StringTemplate;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.InternalScripts;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.PatchScript;

namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.ShadowDeploymentScript
{
    internal interface IShadowDeploymentScriptWriter
    {
        void WriteScript(TextWriter textWriter, TemplateGroup templateGroup,
            PatchScriptGenerationInfo<InternalScriptPreambleInfo> scriptGenerationInfo);
    }
}
