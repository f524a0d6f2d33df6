/*
 * Declares how a message is turned into print-statement SQL text using a template group.
 */
using Antlr4.StringTemplate;

namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.ScriptTemplate
{
    public interface IPrintStatementGenerator
    {
        string GeneratePrintStatement(TemplateGroup templateGroup, string message);
    }
}
