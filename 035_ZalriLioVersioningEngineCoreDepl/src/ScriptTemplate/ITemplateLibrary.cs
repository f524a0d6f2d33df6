/*
 * Declares how a template group is loaded by path, and how a named template is fetched from that
 * group.
 */
using Antlr4.StringTemplate;

namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.ScriptTemplate
{
    public interface ITemplateLibrary
    {
        TemplateGroup GetTemplateGroup(string templateGroupPath);
        Template GetTemplate(TemplateGroup templateGroup, string templatePath);
    }
}
