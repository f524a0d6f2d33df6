/*
 * Declares how given script contents are wrapped into execution SQL text using a template group.
 */
using Antlr4.StringTemplate;

namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.InternalScripts
{
    internal interface IScriptExecutionRenderer
    {
        string Render(TemplateGroup templateGroup, string scriptContents);
    }
}
