/*
 * Renders one deploy-once migration as SQL text by filling the Migration fragment from the
 * caller's template group. RenderMigration builds padded begin and end banner comments around the
 * display name and makes sure the raw SQL ends in a GO batch separator. It packs both with the
 * migration's metadata into a private model. It then adds that model, the schema name, the
 * migration log and view info and the Deployed status code to the template and renders it. The
 * template library supplies the template, and the comment generator does the padding.
 */
using System;
using Antlr4.StringTemplate;
using ZalriLio.Versioning.Engine.Api.DatabaseInteraction;
using ZalriLio.Versioning.Engine.Api.VersioningProject;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.ScriptTemplate;

namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.ChangeScripts
{
    internal sealed class MigrationRenderer : IMigrationRenderer
    {
        private readonly ITemplateLibrary _templateLibrary;
        private readonly IScriptCommentGenerator _scriptCommentGenerator;
        /// <summary>
        /// These are the attribute names under which values are added to the template, so each must
        /// match the name the Migration fragment uses for that value.
        /// </summary>
        private const string MigrationLogAttribute = "migrationLog";
        private const string MigrationViewAttribute = "migrationView";
        private const string SchemaNameAttribute = "schemaName";
        private const string DeployedStatusAttribute = "deployedStatus";
        private const string MigrationAttribute = "migration";

        public MigrationRenderer(ITemplateLibrary templateLibrary, IScriptCommentGenerator scriptCommentGenerator)
        {
            _templateLibrary = templateLibrary;
            _scriptCommentGenerator = scriptCommentGenerator;
        }

        public string RenderMigration(TemplateGroup templateGroup, InternalSchemaInfo internalSchemaInfo, DeployOnceMigration migration)
        {
            // The quotes and the surrounding spaces are part of the text handed to the padder, so
            // a migration named 0001_Init yields BEGIN INCREMENTAL MIGRATION: "0001_Init" with one
            // space at each end.
            var beginComment = PadComment($" BEGIN INCREMENTAL MIGRATION: \"{migration.DisplayName}\" ");
            var endComment = PadComment($" END INCREMENTAL MIGRATION: \"{migration.DisplayName}\" ");

            var migrationModel = new MigrationModel(migration, beginComment, EnsureFinalBatchTerminated(migration.Contents.RawSql), endComment);

            // Each Add returns the same template, so five attributes are set before a single
            // Render. The status goes in as its integer value, so the template sees a number
            // rather than the enum name.
            return _templateLibrary.GetTemplate(templateGroup, ReusableScriptFragmentPaths.Migration)
                                   .Add(MigrationLogAttribute, internalSchemaInfo.MigrationLogInfo)
                                   .Add(MigrationViewAttribute, internalSchemaInfo.MigrationViewInfo)
                                   .Add(SchemaNameAttribute, internalSchemaInfo.SchemaName)
                                   .Add(DeployedStatusAttribute, (int)DeployedStatus.Deployed)
                                   .Add(MigrationAttribute, migrationModel)
                                   .Render();
        }

        /// <summary>
        /// Only the trimmed text is tested, case-insensitively, but the untrimmed original is
        /// returned, so whitespace after a final GO is kept. For example, "SELECT 1" becomes
        /// "SELECT 1", a newline and "GO", while "SELECT 1\r\ngo  " comes back unchanged. An empty
        /// script becomes a newline followed by GO.
        /// </summary>
        private static string EnsureFinalBatchTerminated(string contentsRawSql)
        {
            return contentsRawSql.Trim().EndsWith("GO", StringComparison.InvariantCultureIgnoreCase)
                ? contentsRawSql
                : $"{contentsRawSql}{Environment.NewLine}GO";
        }


        private string PadComment(string comment) => _scriptCommentGenerator.PadSingleLineSqlComment(comment);

        /// <summary>
        /// This is a read-only snapshot of what the template may print for one migration, built
        /// once per render. Content holds the GO-terminated SQL, not the raw script.
        /// </summary>
        private sealed class MigrationModel
        {
            public string DisplayName { get; }
            public Guid Id { get; }
            public bool AutomaticTransactionHandling { get; }
            public string Checksum { get; }
            public IMigrationVersion Version { get; }
            public string BeginComment { get; }
            public string Content { get; }
            public string EndComment { get; }

            public MigrationModel(DeployOnceMigration migration, string beginComment, string sanitisedContent, string endComment)
            {
                DisplayName = migration.DisplayName;
                Id = migration.Metadata.Id;
                // This is true only for TransactionHandlingMode.Auto, and every other mode gives
                // false.
                AutomaticTransactionHandling = migration.Metadata.TransactionHandlingMode == TransactionHandlingMode.Auto;
                Checksum = migration.Contents.Checksum;
                Version = migration.Version;
                BeginComment = beginComment;
                Content = sanitisedContent;
                EndComment = endComment;
            }
        }
    }
}
