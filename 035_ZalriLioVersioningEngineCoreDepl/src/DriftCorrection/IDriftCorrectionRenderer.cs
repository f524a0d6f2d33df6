/*
 * Declares how given script contents are rendered into drift-correction SQL text via a template
 * group.
 */
using Antlr4.StringTemplate;

namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.DriftCorrection
{
    internal interface IDriftCorrectionRenderer
    {
        string Render(TemplateGroup templateGroup, string scriptContents);
    }
}
