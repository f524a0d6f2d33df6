/*
 * Declares two renderings built from the same four inputs. One records the given migrations and
 * programmable objects as imported, the other as not deployed, and each returns SQL text built
 * from a template group and the internal schema info.
 */
using System.Collections.Generic;
using Antlr4.StringTemplate;
using ZalriLio.Versioning.Engine.Api.DatabaseInteraction;
using ZalriLio.Versioning.Engine.Api.VersioningProject;

namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.ChangeScripts
{
    internal interface IMarkScriptsAsDeployedRenderer
    {
        string RenderAsImported(TemplateGroup templateGroup, InternalSchemaInfo internalSchemaInfo, IReadOnlyCollection<DeployOnceMigration> migrations, IReadOnlyCollection<DeployChangesMigration> programmableObjects);
        string RenderAsNotDeployed(TemplateGroup templateGroup, InternalSchemaInfo internalSchemaInfo, IReadOnlyCollection<DeployOnceMigration> migrations, IReadOnlyCollection<DeployChangesMigration> programmableObjects);
    }
}
