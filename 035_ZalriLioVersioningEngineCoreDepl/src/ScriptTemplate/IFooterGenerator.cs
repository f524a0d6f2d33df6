/*
 * Declares how footer text is rendered, with a flag that switches SQL Monitor integration.
 */
using Antlr4.StringTemplate;

namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.ScriptTemplate
{
    public interface IFooterGenerator
    {
        string GenerateFooter(TemplateGroup templateGroup, bool integrateWithSqlMonitor);
    }
}
