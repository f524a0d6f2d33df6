/*
 * Declares how baseline migrations and baseline programmable objects are rendered together through
 * a template group. The result comes back as one SQL string rather than being written to a
 * TextWriter.
 */
using System.Collections.Generic;
using Antlr4.StringTemplate;
using ZalriLio.Versioning.Engine.Api.DatabaseInteraction;
using ZalriLio.Versioning.Engine.Api.VersioningProject;

namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.ChangeScripts
{
    internal interface IBaselineRenderer
    {
        string Render(TemplateGroup templateGroup, InternalSchemaInfo internalSchemaInfo, IReadOnlyCollection<DeployOnceMigration> baselineMigrations,
            IReadOnlyCollection<DeployChangesMigration> baselineProgrammableObjects);
    }
}
