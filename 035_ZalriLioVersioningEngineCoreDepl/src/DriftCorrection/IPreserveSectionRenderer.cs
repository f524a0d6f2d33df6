/*
 * Declares how preserved SQL is rendered into a section of text via a template group.
 */
using Antlr4.StringTemplate;

namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.DriftCorrection
{
    internal interface IPreserveSectionRenderer
    {
        string Render(TemplateGroup templateGroup, string preserveSql);
    }
}
