/*
 * Picks the renderer for one batch execution strategy from the renderers it is given, with one
 * factory per migration type T. The strategy comes from the project settings as a string and is
 * parsed to the enum. When that string is null or empty, a default renderer chosen in the
 * constructor is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalriLio.Versioning.Engine.Api.VersioningProject;

namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.PackageScript
{
    internal sealed class PackageScriptMigrationRendererFactory<T> : IPackageScriptMigrationRendererFactory<T>
    {
        private readonly IPackageScriptMigrationRenderer<T> _defaultMigrationRenderer;
        private readonly IReadOnlyCollection<IPackageScriptMigrationRenderer<T>> _migrationRenderers;

        public PackageScriptMigrationRendererFactory(IReadOnlyCollection<IPackageScriptMigrationRenderer<T>> migrationRenderers)
        {
            _migrationRenderers = migrationRenderers;
            // First throws during construction if no renderer uses the
            // WrapInExecuteWithSingleSetNoExec strategy. If several do, the first one in the
            // collection wins.
            _defaultMigrationRenderer = _migrationRenderers.First(x => x.ExecutionStrategy == PackageScriptBatchExecutionStrategy.WrapInExecuteWithSingleSetNoExec);
        }

        public IPackageScriptMigrationRenderer<T> GetMigrationRenderer(DatabaseProjectSettings settings)
        {
            var valueAsString = settings.PackageScriptBatchExecutionStrategy;
            if (string.IsNullOrEmpty(valueAsString))
            {
                return _defaultMigrationRenderer;
            }

            var batchExecutionStrategy = MapStrategyToEnum(valueAsString);
            // First throws if the value parses but no renderer is registered for that strategy.
            return _migrationRenderers.First(x => x.ExecutionStrategy == batchExecutionStrategy);
        }

        private static PackageScriptBatchExecutionStrategy MapStrategyToEnum(string valueAsString)
        {
            PackageScriptBatchExecutionStrategy valueAsEnum;
            // Parsing ignores case, so "wrapinexecutewithsinglesetnoexec" matches. Like any
            // Enum.TryParse call, it also accepts numeric strings.
            if (Enum.TryParse(valueAsString, true, out valueAsEnum))
            {
                return valueAsEnum;
            }

            throw new NotSupportedException($"The option [{valueAsString}] provided for [PackageScriptBatchExecutionStrategy] is not supported.");
        }
    }
}
