/*
 * Wires each migration-related service interface to its concrete class in an Autofac container.
 * The container builder calls Load when the module is registered. Every binding uses
 * InstancePerLifetimeScope, so resolutions inside one lifetime scope share a single instance and a
 * new scope gets a fresh one. That shared instance matters for classes that hold other services,
 * such as the log state retriever, which reaches the log helpers, comparer and serializer through
 * this same scope.
 */
using Autofac;
using ZalriLio.Versioning.Core.VersioningProjectMigrations.MigrationLogState;
using ZalriLio.Versioning.Core.VersioningProjectMigrations.ScriptGenerationStrategy;
using ZalriLio.Versioning.Engine.Api.ProjectDeployment;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.InternalScripts;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.PatchScript;

namespace ZalriLio.Versioning.Core.VersioningProjectMigrations.Container
{
    /// <summary>
    /// Sealed Autofac module; adding a service here requires both the concrete type and the
    /// interface it is exposed as.
    /// </summary>
    public sealed class VersioningProjectMigrationsModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            // Each line maps one concrete type to one interface; resolving an interface that has
            // no line here fails at resolution time rather than at build time.
            builder.RegisterType<BaselineStatusProvider>().As<IBaselineStatusProvider>().InstancePerLifetimeScope();
            builder.RegisterType<DatabaseObjectExistenceChecker>().As<IDatabaseObjectExistenceChecker>().InstancePerLifetimeScope();
            builder.RegisterType<InternalSchemaSetupInfoFactory>().As<IInternalSchemaSetupInfoFactory>().InstancePerLifetimeScope();
            builder.RegisterType<MigrationLogCreationStateRetriever>().As<IMigrationLogCreationStateRetriever>().InstancePerLifetimeScope();
            builder.RegisterType<MigrationLogHelpers>().As<IMigrationLogHelpers>().InstancePerLifetimeScope();
            builder.RegisterType<MigrationLogSerializer>().As<IMigrationLogSerializer>().InstancePerLifetimeScope();
            builder.RegisterType<MigrationLogStateRetriever>().As<IMigrationLogStateRetriever>().InstancePerLifetimeScope();
            builder.RegisterType<MigrationLogStateComparer>().As<IMigrationLogStateComparer>().InstancePerLifetimeScope();
            builder.RegisterType<MigrationModificationChecker>().As<IMigrationModificationChecker>().InstancePerLifetimeScope();
            builder.RegisterType<MigrationTableInfoRetriever>().As<IMigrationTableInfoRetriever>().InstancePerLifetimeScope();
            // The generic preamble factory is closed over two different type arguments, so callers
            // needing internal-script preambles and callers needing patch-script preambles each
            // get their own implementation.
            builder.RegisterType<InternalScriptPreambleInfoFactory>().As<IPreambleInfoFactory<InternalScriptPreambleInfo>>().InstancePerLifetimeScope();
            builder.RegisterType<ScriptArtifactPreambleInfoFactory>().As<IPreambleInfoFactory<PatchScriptPreambleInfo>>().InstancePerLifetimeScope();
            builder.RegisterType<SandboxDeployStatusProvider>().As<ISandboxDeployStatusProvider>().InstancePerLifetimeScope();
            builder.RegisterType<ScriptGenerationInfoFactory>().As<IScriptGenerationInfoFactory>().InstancePerLifetimeScope();
            builder.RegisterType<SnapshotTableInfoRetriever>().As<ISnapshotTableInfoRetriever>().InstancePerLifetimeScope();
            builder.RegisterType<UnappliedMigrationProvider>().As<IUnappliedMigrationProvider>().InstancePerLifetimeScope();
        }
    }
}
