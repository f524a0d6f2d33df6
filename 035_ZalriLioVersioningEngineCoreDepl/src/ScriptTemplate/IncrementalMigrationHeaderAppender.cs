/*
 * Writes a SQL region comment headed "INCREMENTAL MIGRATIONS" straight into the caller's writer,
 * marking where incremental migrations begin in a script. The comment text comes entirely from the
 * injected comment generator; this class only supplies the fixed heading and adds no line breaks
 * of its own.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO;

namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.ScriptTemplate
{
    [SuppressMessage("ReSharper", "ClassNeverInstantiated.Global", Justification = "Instantiated implicitly by Autofac.")]
    internal sealed class IncrementalMigrationHeaderAppender : IIncrementalMigrationHeaderAppender
    {
        private const string IncrementalMigrationsRegionHeader = "INCREMENTAL MIGRATIONS";

        private readonly IScriptCommentGenerator _scriptCommentGenerator;

        public IncrementalMigrationHeaderAppender(IScriptCommentGenerator scriptCommentGenerator)
        {
            _scriptCommentGenerator = scriptCommentGenerator;
        }
        
        public void WriteIncrementalMigrationHeader(TextWriter textWriter)
        {
            textWriter.Write(_scriptCommentGenerator.GenerateSqlRegionComment(IncrementalMigrationsRegionHeader));
        }
    }
}
