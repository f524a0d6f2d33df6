/*
 * Declares how a patch script's preamble text is built from preamble info, the patch change
 * scripts and project settings.
 */
using Antlr4.StringTemplate;
using ZalriLio.Versioning.Engine.Api.VersioningProject;

namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.PatchScript
{
    public interface IPatchScriptPreambleGenerator
    {
        string GenerateScriptPreamble(TemplateGroup templateGroup, PatchScriptPreambleInfo preambleInfo, PatchChangeScripts patchChangeScripts, DatabaseProjectSettings settings);
    }
}
