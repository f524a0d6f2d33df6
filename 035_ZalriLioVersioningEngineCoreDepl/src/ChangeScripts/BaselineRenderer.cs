/*
 * Turns the baseline's deploy-once migrations and programmable objects into package-script models.
 * It renders them through the "Baseline" template of the given template group, together with the
 * internal schema names and a fixed not-deployed status. The template comes from the injected
 * library on every call, is filled with attributes and is rendered to a string. When both inputs
 * are empty, no template is touched and an empty string comes back.
 */
using System.Collections.Generic;
using System.Linq;
using Antlr4.StringTemplate;
using ZalriLio.Versioning.Engine.Api.DatabaseInteraction;
using ZalriLio.Versioning.Engine.Api.VersioningProject;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.PackageScript;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.ScriptTemplate;

namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.ChangeScripts
{
    internal sealed class BaselineRenderer : IBaselineRenderer
    {
        /// <summary>
        /// These are the attribute names set on the template in Render, and changing a value here
        /// changes which attribute the template receives.
        /// </summary>
        private const string BaselineMigrationsAttribute = "baselineMigrations";
        private const string BaselineProgrammableObjectsAttribute = "baselineProgrammableObjects";
        private const string MigrationLogAttribute = "migrationLog";
        private const string MigrationViewAttribute = "migrationView";
        private const string SchemaNameAttribute = "schemaName";
        private const string DeployedStatusAttribute = "deployedStatus";

        private readonly ITemplateLibrary _templateLibrary;

        public BaselineRenderer(ITemplateLibrary templateLibrary)
        {
            _templateLibrary = templateLibrary;
        }

        public string Render(
            TemplateGroup templateGroup,
            InternalSchemaInfo internalSchemaInfo,
            IReadOnlyCollection<DeployOnceMigration> baselineMigrations,
            IReadOnlyCollection<DeployChangesMigration> baselineProgrammableObjects)
        {
            // Rendering is skipped only when both collections are empty. If just one is empty, the
            // template still renders, with an empty list for that side.
            if (!baselineMigrations.Any() && !baselineProgrammableObjects.Any())
            {
                return string.Empty;
            }

            // ToList builds each model once, right away, so the template gets a finished list
            // rather than a deferred query. Only migration models carry a version, and the
            // programmable object models below do not.
            var migrationModels = baselineMigrations.Select(x => PackageScriptMigrationModel.CreateBuilder()
                .SetDisplayName(x.DisplayName)
                .SetId(x.Metadata.Id)
                .SetChecksum(x.Contents.Checksum)
                .SetVersion(x.Version)
                .Build()).ToList();

            var programmableObjectModels = baselineProgrammableObjects.Select(x => PackageScriptProgrammableObjectModel.CreateBuilder()
                .SetDisplayName(x.DisplayName)
                .SetId(x.Metadata.Id)
                .SetChecksum(x.Contents.Checksum)
                .Build()).ToList();

            return _templateLibrary.GetTemplate(templateGroup, "Baseline")
                .Add(BaselineMigrationsAttribute, migrationModels)
                .Add(BaselineProgrammableObjectsAttribute, programmableObjectModels)
                .Add(MigrationLogAttribute, internalSchemaInfo.MigrationLogInfo)
                .Add(MigrationViewAttribute, internalSchemaInfo.MigrationViewInfo)
                .Add(SchemaNameAttribute, internalSchemaInfo.SchemaName)
                .Add(DeployedStatusAttribute, (int)DeployedStatus.NotDeployed)
                .Render();
        }
    }
}
