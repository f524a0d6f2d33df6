/*
 * Declares how a resync script is written straight to a TextWriter, using a template group and the
 * resync generation info.
 */
using System.IO;
using Antlr4.StringTemplate;

namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.DriftCorrection
{
    internal interface IResyncScriptWriter
    {
        void WriteScript(TextWriter textWriter, TemplateGroup templateGroup, ResyncScriptGenerationInfo scriptGenerationInfo);
    }
}
