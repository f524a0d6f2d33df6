/*
 * Renders the SQL that sets up the internal migration log and schema snapshot tables, and a
 * snapshot truncation statement. Each comes from a named template in a caller-chosen template
 * group, filled with values from an InternalSchemaInfo. The project's tools version setting
 * chooses the migration log template: two old values raise an exception, four known values select
 * a matching template, and any other value falls back to the default suffix. The combined setup
 * method renders the migration log part before the snapshot part and joins them with no separator.
 */
using Antlr4.StringTemplate;
using ZalriLio.Versioning.Engine.Api.DatabaseInteraction;
using ZalriLio.Versioning.Engine.Api.Exceptions;
using ZalriLio.Versioning.Engine.Api.VersioningProject;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.ScriptTemplate;

namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.InternalSchema
{
    internal sealed class InternalTablesSetupGenerator : IInternalTablesSetupGenerator
    {
        /// <summary>
        /// Suffix used for any tools version not listed in GetTemplatePath, so unknown values all
        /// share this one migration log template.
        /// </summary>
        private const string DefaultVersionSuffix = "1_3_1";

        /// <summary>
        /// Attribute names read by the templates; each must match the name used inside the template
        /// text, or its value does not reach the rendered SQL.
        /// </summary>
        private const string MigrationLogAttribute = "migrationLog";
        private const string MigrationViewAttribute = "migrationView";
        private const string SchemaSnapshotAttribute = "schemaSnapshot";
        private const string SchemaNameAttribute = "schemaName";
        private const string DefaultSchemaAttribute = "defaultSchema";

        private readonly ITemplateLibrary _templateLibrary;
        #region Constructor(s)

        public InternalTablesSetupGenerator(ITemplateLibrary templateLibrary)
        {
            _templateLibrary = templateLibrary;
        }

        #endregion

        #region Interface Members: IInternalTablesSetupGenerator

        /// <summary>
        /// Output is the migration log setup followed directly by the snapshot setup; any separator
        /// or batch break between the two must come from the templates themselves.
        /// </summary>
        public string GenerateInternalTablesSetupSql(TemplateGroup templateGroup, InternalSchemaInfo internalSchemaInfo, DatabaseProjectSettings settings)
        {
            var migrationLogTableSetup = GenerateMigrationLogSetupSql(templateGroup, internalSchemaInfo, settings);
            var schemaSnapshotTableSetup = GenerateSchemaSnapshotSetupSql(templateGroup, internalSchemaInfo);

            return migrationLogTableSetup + schemaSnapshotTableSetup;
        }

        public string GenerateMigrationLogSetupSql(TemplateGroup templateGroup, InternalSchemaInfo internalSchemaInfo, DatabaseProjectSettings settings)
        {
            var templatePath = GetTemplatePath(settings);

            return _templateLibrary.GetTemplate(templateGroup, templatePath)
                                   .Add(SchemaNameAttribute, internalSchemaInfo.SchemaName)
                                   .Add(MigrationLogAttribute, internalSchemaInfo.MigrationLogInfo)
                                   .Add(MigrationViewAttribute, internalSchemaInfo.MigrationViewInfo)
                                   .Add(DefaultSchemaAttribute, internalSchemaInfo.DefaultSchema)
                                   .Render();
        }

        /// <summary>
        /// Takes the same two attributes as the truncation method below, so the two differ only in
        /// the template name they render.
        /// </summary>
        public string GenerateSchemaSnapshotSetupSql(TemplateGroup templateGroup, InternalSchemaInfo internalSchemaInfo)
        {
            return _templateLibrary.GetTemplate(templateGroup, "SetUpSchemaSnapshotTable")
                                   .Add(SchemaNameAttribute, internalSchemaInfo.SchemaName)
                                   .Add(SchemaSnapshotAttribute, internalSchemaInfo.SchemaSnapshotInfo)
                                   .Render();
        }

        public string GenerateSchemaSnapshotTruncateSql(TemplateGroup templateGroup, InternalSchemaInfo internalSchemaInfo)
        {
            return _templateLibrary.GetTemplate(templateGroup, "TruncateSchemaSnapshotTable")
                                   .Add(SchemaNameAttribute, internalSchemaInfo.SchemaName)
                                   .Add(SchemaSnapshotAttribute, internalSchemaInfo.SchemaSnapshotInfo)
                                   .Render();
        }


        #endregion

        /// <summary>
        /// Turns dots into underscores to form the template name, e.g. "1.11.1" gives
        /// "SetUpMigrationLogTable_1_11_1" and "1.12" gives "SetUpMigrationLogTable_1_12". Any
        /// unlisted value gives "SetUpMigrationLogTable_1_3_1", including null, because a string
        /// switch with no null case sends null to default.
        /// </summary>
        private static string GetTemplatePath(DatabaseProjectSettings settings)
        {
            var version = settings.ReadyRollToolsVersion;

            switch (version)
            {
                // These two values throw instead of choosing a template, so generation stops
                // before any migration log SQL is rendered.
                case "1.0":
                case "1.3":
                    throw CreateExceptionForOldVersion(version);
                case "1.3.1":
                case "1.7":
                case "1.11.1":
                case "1.12":
                    return $"{"SetUpMigrationLogTable_"}{version.Replace('.', '_')}";
                default:
                    return $"{"SetUpMigrationLogTable_"}{DefaultVersionSuffix}";
            }
        }

        /// <summary>
        /// Only builds the exception and returns it; the switch above throws it. The message names
        /// the value found and the value to set instead.
        /// </summary>
        private static VersioningEngineException CreateExceptionForOldVersion(string version)
        {
            return new VersioningEngineException($"The ReadyRollToolsVersion property defined within your project file ({version}) is no longer supported.\r\n" +
                                                 "Please edit the project file (.sqlproj) to update the property as follows:\r\n" +
                                                 "<ReadyRollToolsVersion>1.3.1</ReadyRollToolsVersion>\r\n" +
                                                 "Your databases should already be compatible with this version, however if you encounter any issues during deployment, or if you have any questions, please get in contact with us via https://support.example/rrsupport");
        }
    }
}
