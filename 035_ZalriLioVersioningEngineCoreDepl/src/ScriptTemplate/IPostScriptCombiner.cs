/*
 * Declares how a sequence of post-scripts is combined into one SQL text using a template group.
 */
using System.Collections.Generic;
using Antlr4.StringTemplate;
using ZalriLio.Versioning.Engine.Api.VersioningProject;

namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.ScriptTemplate
{
    public interface IPostScriptCombiner
    {
        string CombinePostScripts(TemplateGroup templateGroup, IEnumerable<PostScript> postScripts);
    }
}
