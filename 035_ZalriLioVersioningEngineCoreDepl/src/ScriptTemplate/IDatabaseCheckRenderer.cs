/*
 * Declares how a database check is rendered as SQL text from a template group alone.
 */
using Antlr4.StringTemplate;

namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.ScriptTemplate
{
    internal interface IDatabaseCheckRenderer
    {
        string RenderDatabaseCheck(TemplateGroup templateGroup);
    }
}
