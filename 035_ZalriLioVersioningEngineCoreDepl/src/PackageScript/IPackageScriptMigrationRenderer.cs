/*
 * Declares a factory that picks a migration renderer from project settings, and the renderer
 * itself. The renderer is generic over the parsed migration's type parameter.
 */
using Antlr4.StringTemplate;
using ZalriLio.Versioning.Engine.Api.DatabaseInteraction;
using ZalriLio.Versioning.Engine.Api.Validation;
using ZalriLio.Versioning.Engine.Api.VersioningProject;

namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.PackageScript
{
    internal interface IPackageScriptMigrationRendererFactory<T>
    {
        IPackageScriptMigrationRenderer<T> GetMigrationRenderer(DatabaseProjectSettings settings);
    }

    internal interface IPackageScriptMigrationRenderer<T>
    {
        /// <summary>
        /// This reports which batch wrapping the renderer uses, so callers can act on the strategy
        /// it chose.
        /// </summary>
        PackageScriptBatchExecutionStrategy ExecutionStrategy { get; }
        string RenderMigration(TemplateGroup templateGroup, InternalSchemaInfo internalSchemaInfo,
            ParsedMigration<T> parsedScript);
    }
}
