/*
 * Declares how a single deploy-once migration is turned into SQL text, given a template group and
 * the internal schema info.
 */
using Antlr4.StringTemplate;
using ZalriLio.Versioning.Engine.Api.DatabaseInteraction;
using ZalriLio.Versioning.Engine.Api.VersioningProject;

namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.ChangeScripts
{
    internal interface IMigrationRenderer
    {
        string RenderMigration(TemplateGroup templateGroup, InternalSchemaInfo internalSchemaInfo, DeployOnceMigration migration);
    }
}
