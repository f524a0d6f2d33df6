/*
 * Renders the "MarkAsDeployed" template for a set of deploy-once migrations and programmable
 * objects, all stamped with one deployed status. The two public methods differ only in that
 * status, Imported or NotDeployed, and both hand off to the private Render. Render returns an
 * empty string when both collections are empty. Otherwise it maps each item to a package-script
 * model and fills the template with those lists, the internal schema names and the status as an
 * int.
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
    internal sealed class MarkScriptsAsDeployedRenderer : IMarkScriptsAsDeployedRenderer
    {
        /// <summary>
        /// These are the template attribute names. The migrationLog, migrationView, schemaName and
        /// deployedStatus values match those in BaselineRenderer, while the two collection
        /// attributes use different names here.
        /// </summary>
        private const string MigrationsAttribute = "migrations";
        private const string ProgrammableObjectsAttribute = "programmableObjects";
        private const string MigrationLogAttribute = "migrationLog";
        private const string MigrationViewAttribute = "migrationView";
        private const string SchemaNameAttribute = "schemaName";
        private const string DeployedStatusAttribute = "deployedStatus";

        private readonly ITemplateLibrary _templateLibrary;

        public MarkScriptsAsDeployedRenderer(ITemplateLibrary templateLibrary)
        {
            _templateLibrary = templateLibrary;
        }

        public string RenderAsImported(
            TemplateGroup templateGroup,
            InternalSchemaInfo internalSchemaInfo,
            IReadOnlyCollection<DeployOnceMigration> migrations,
            IReadOnlyCollection<DeployChangesMigration> programmableObjects)
        {
            return Render(templateGroup, migrations, programmableObjects, internalSchemaInfo, DeployedStatus.Imported);
        }

        public string RenderAsNotDeployed(
            TemplateGroup templateGroup,
            InternalSchemaInfo internalSchemaInfo,
            IReadOnlyCollection<DeployOnceMigration> migrations,
            IReadOnlyCollection<DeployChangesMigration> programmableObjects)
        {
            return Render(templateGroup, migrations, programmableObjects, internalSchemaInfo, DeployedStatus.NotDeployed);
        }

        /// <summary>
        /// Both public methods share this method, and the only input they vary is deployedStatus.
        /// Note that the parameter order differs from theirs: here the collections come before
        /// internalSchemaInfo.
        /// </summary>
        private string Render(
            TemplateGroup templateGroup,
            IReadOnlyCollection<DeployOnceMigration> migrations,
            IReadOnlyCollection<DeployChangesMigration> programmableObjects,
            InternalSchemaInfo internalSchemaInfo,
            DeployedStatus deployedStatus)
        {
            if (!migrations.Any() && !programmableObjects.Any())
            {
                return string.Empty;
            }

            // Each migration model takes the display name, the metadata id, the content checksum
            // and the version. Programmable object models take the same fields except the version.
            var migrationModels = migrations.Select(x => PackageScriptMigrationModel.CreateBuilder()
                .SetDisplayName(x.DisplayName)
                .SetId(x.Metadata.Id)
                .SetChecksum(x.Contents.Checksum)
                .SetVersion(x.Version)
                .Build()).ToList();

            var programmableObjectModels = programmableObjects.Select(x => PackageScriptProgrammableObjectModel.CreateBuilder()
                .SetDisplayName(x.DisplayName)
                .SetId(x.Metadata.Id)
                .SetChecksum(x.Contents.Checksum)
                .Build()).ToList();

            return _templateLibrary.GetTemplate(templateGroup, "MarkAsDeployed")
                .Add(MigrationsAttribute, migrationModels)
                .Add(ProgrammableObjectsAttribute, programmableObjectModels)
                .Add(MigrationLogAttribute, internalSchemaInfo.MigrationLogInfo)
                .Add(MigrationViewAttribute, internalSchemaInfo.MigrationViewInfo)
                .Add(SchemaNameAttribute, internalSchemaInfo.SchemaName)
                .Add(DeployedStatusAttribute, (int)deployedStatus)
                .Render();
        }
    }
}
