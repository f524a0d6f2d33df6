/*
 * Declares how a revert script is written to a TextWriter using a template group and the revert
 * generation info.
 */
using System.IO;
using Antlr4.StringTemplate;

namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.InternalScripts
{
    internal interface IRevertScriptWriter
    {
        void WriteScript(TextWriter textWriter, TemplateGroup templateGroup, RevertScriptGenerationInfo scriptGenerationInfo);
    }
}
