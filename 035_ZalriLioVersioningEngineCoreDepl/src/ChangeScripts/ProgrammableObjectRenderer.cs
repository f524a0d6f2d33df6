/*
 * Renders one deploy-changes programmable object as SQL text through the ProgrammableObject
 * fragment of the caller's template group. The steps mirror the deploy-once migration path. Padded
 * begin and end banners are built around the display name and the raw SQL is forced to end in GO.
 * The result is wrapped with metadata in a private model, and the template receives the model plus
 * the schema name, the migration log and view info and the Deployed status as an integer. The
 * model has no version, unlike the deploy-once migration model, so the template cannot print one.
 */
using System;
using Antlr4.StringTemplate;
using ZalriLio.Versioning.Engine.Api.DatabaseInteraction;
using ZalriLio.Versioning.Engine.Api.VersioningProject;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.ScriptTemplate;

namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.ChangeScripts
{
    internal sealed class ProgrammableObjectRenderer : IProgrammableObjectRenderer
    {
        private readonly ITemplateLibrary _templateLibrary;
        private readonly IScriptCommentGenerator _scriptCommentGenerator;
        private const string MigrationLogAttribute = "migrationLog";
        private const string MigrationViewAttribute = "migrationView";
        private const string SchemaNameAttribute = "schemaName";
        private const string DeployedStatusAttribute = "deployedStatus";
        /// <summary>
        /// These keys name the attributes added to the ProgrammableObject fragment and must agree
        /// with the names that fragment uses.
        /// </summary>
        private const string ProgrammableObjectAttribute = "programmableObject";

        public ProgrammableObjectRenderer(ITemplateLibrary templateLibrary, IScriptCommentGenerator scriptCommentGenerator)
        {
            _templateLibrary = templateLibrary;
            _scriptCommentGenerator = scriptCommentGenerator;
        }

        public string RenderProgrammableObject(TemplateGroup templateGroup, InternalSchemaInfo internalSchemaInfo, DeployChangesMigration programmableObject)
        {
            // For an object named dbo.GetUser, the padder receives BEGIN PROGRAMMABLE OBJECT
            // MIGRATION: "dbo.GetUser" with a leading and trailing space. The END banner has the
            // same shape.
            var beginComment = PadComment($" BEGIN PROGRAMMABLE OBJECT MIGRATION: \"{programmableObject.DisplayName}\" ");
            var endComment = PadComment($" END PROGRAMMABLE OBJECT MIGRATION: \"{programmableObject.DisplayName}\" ");

            var programmableObjectModel = new ProgrammableObjectModel(programmableObject, beginComment,
                EnsureFinalBatchTerminated(programmableObject.Contents.RawSql), endComment);

            // The chain fills all five attributes on the one template instance before rendering.
            // Deployed is cast to int, so the fragment gets its numeric value.
            return _templateLibrary.GetTemplate(templateGroup, ReusableScriptFragmentPaths.ProgrammableObject)
                                   .Add(MigrationLogAttribute, internalSchemaInfo.MigrationLogInfo)
                                   .Add(MigrationViewAttribute, internalSchemaInfo.MigrationViewInfo)
                                   .Add(SchemaNameAttribute, internalSchemaInfo.SchemaName)
                                   .Add(DeployedStatusAttribute, (int)DeployedStatus.Deployed)
                                   .Add(ProgrammableObjectAttribute, programmableObjectModel)
                                   .Render();
        }

        /// <summary>
        /// The case-insensitive GO check runs on a trimmed copy, but the unmodified text is
        /// returned when it passes. A script without a trailing GO gets a newline and GO appended,
        /// and an empty script turns into just a newline and GO.
        /// </summary>
        private static string EnsureFinalBatchTerminated(string contentsRawSql)
        {
            return contentsRawSql.Trim().EndsWith("GO", StringComparison.InvariantCultureIgnoreCase)
                ? contentsRawSql
                : $"{contentsRawSql}{Environment.NewLine}GO";
        }


        private string PadComment(string comment) => _scriptCommentGenerator.PadSingleLineSqlComment(comment);

        /// <summary>
        /// This holds what the fragment can read for one programmable object. Its Content is the
        /// GO-terminated SQL passed in, not Contents.RawSql itself.
        /// </summary>
        private sealed class ProgrammableObjectModel
        {
            public string DisplayName { get; }
            public Guid Id { get; }
            public bool AutomaticTransactionHandling { get; }
            public string Checksum { get; }
            public string BeginComment { get; }
            public string Content { get; }
            public string EndComment { get; }

            public ProgrammableObjectModel(DeployChangesMigration programmableObject, string beginComment, string sanitisedContent, string endComment)
            {
                DisplayName = programmableObject.DisplayName;
                Id = programmableObject.Metadata.Id;
                // AutomaticTransactionHandling is set only when the metadata mode equals Auto, and
                // any other mode leaves it false.
                AutomaticTransactionHandling = programmableObject.Metadata.TransactionHandlingMode == TransactionHandlingMode.Auto;
                Checksum = programmableObject.Contents.Checksum;
                BeginComment = beginComment;
                Content = sanitisedContent;
                EndComment = endComment;
            }
        }
    }
}
