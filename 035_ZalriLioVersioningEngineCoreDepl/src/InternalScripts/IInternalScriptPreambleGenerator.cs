/*
 * Declares how an internal script's preamble text is built from preamble info, the last migration
 * version and project settings.
 */
using Antlr4.StringTemplate;
using ZalriLio.Versioning.Engine.Api.VersioningProject;

namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.InternalScripts
{
    internal interface IInternalScriptPreambleGenerator
    {
        string GenerateScriptPreamble(TemplateGroup templateGroup, InternalScriptPreambleInfo scriptPreambleInfo, IMigrationVersion lastMigrationVersion, DatabaseProjectSettings settings);
    }
}
