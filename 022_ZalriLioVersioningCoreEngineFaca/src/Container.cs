/*
 * Lazily builds one process-wide Autofac container the first time Instance is read. The build
 * registers EngineModule, which pulls in every feature module, then any extra modules queued
 * beforehand, and finally the container itself. RegisterExtraModules therefore has to run before
 * the first read of Instance, because the build happens only once.
 */
using System.Collections.Generic;
using Autofac;
using ZalriLio.Versioning.Engine.Interaction.ArtifactGeneration.Container;
using ZalriLio.Versioning.Core.BuildExecution.Container;
using ZalriLio.Versioning.Core.Connections.Container;
using ZalriLio.Versioning.Engine.Core.DatabaseInteraction.Container;
using ZalriLio.Versioning.Core.DatabaseRefresh.Container;
using ZalriLio.Versioning.Core.DatabaseRevert.Container;
using ZalriLio.Versioning.Core.DatabaseSync.Container;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.Container;
using ZalriLio.Versioning.Engine.Core.Filesystem.Container;
using ZalriLio.Versioning.Core.Infrastructure.Container;
using ZalriLio.Versioning.Engine.Interaction.ProjectManipulation.Container;
using ZalriLio.Versioning.Core.Reports.Container;
using ZalriLio.Versioning.Core.SnapshotPackaging;
using ZalriLio.Versioning.Core.SqlCommandExecution.Container;
using ZalriLio.Versioning.Core.SqlCompare.Container;
using ZalriLio.Versioning.Core.StaticData.Container;
using ZalriLio.Versioning.Core.TransactSql.Container;
using ZalriLio.Versioning.Engine.Core.TransactSqlValidation.Container;
using ZalriLio.Versioning.Core.VersioningProjectFilesystem.Container;
using ZalriLio.Versioning.Core.VersioningProjectMigrations.Container;
using ZalriLio.Versioning.Core.VersioningProjectSqlCompare.Container;

namespace ZalriLio.Versioning.Core.EngineFacade
{
    public static class EngineContainer
    {
        /// <summary>
        /// Stays null until the first read of Instance, and IsInitialised depends on that.
        /// </summary>
        private static IContainer _instance;
        private static ContainerBuilder _builder;
        /// <summary>
        /// Holds modules from RegisterExtraModules until the build, which empties it.
        /// </summary>
        private static readonly Queue<Module> ExtraModules = new Queue<Module>();

        public static bool IsInitialised => _instance != null;

        public static IContainer Instance
        {
            get
            {
                if (!IsInitialised)
                {
                    // Engine modules go first and extra modules follow in queue order. Under
                    // Autofac's default of the last registration winning, an extra module can
                    // replace an engine component for the same service.
                    Builder.RegisterModule<EngineModule>();
                    while (ExtraModules.Count != 0)
                    {
                        var module = ExtraModules.Dequeue();
                        Builder.RegisterModule(module);
                    }

                    // The lambda reads Instance only at resolve time, after _instance is set, so
                    // resolving IContainer hands back this same container.
                    Builder.Register(c => Instance);
                    _instance = Builder.Build();
                }

                return _instance;
            }
        }

        /// <summary>
        /// Created on first use and used for the single build only.
        /// </summary>
        private static ContainerBuilder Builder => _builder ?? (_builder = new ContainerBuilder());

        /// <summary>
        /// Modules passed in after the container is built stay in the queue and are never
        /// registered.
        /// </summary>
        public static void RegisterExtraModules(params Module[] modules)
        {
            foreach (var module in modules)
            {
                ExtraModules.Enqueue(module);
            }
        }
    }

    /// <summary>
    /// Registering this module on a builder loads all the feature modules below, in the order
    /// listed.
    /// </summary>
    public sealed class EngineModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterModule<ArtifactGenerationModule>();
            builder.RegisterModule<BuildExecutionModule>();
            builder.RegisterModule<ConnectionsModule>();
            builder.RegisterModule<DatabaseInteractionModule>();
            builder.RegisterModule<DatabaseRefreshModule>();
            builder.RegisterModule<DatabaseRevertModule>();
            builder.RegisterModule<DatabaseSyncModule>();
            builder.RegisterModule<DeploymentScriptGenerationModule>();
            builder.RegisterModule<FilesystemModule>();
            builder.RegisterModule<InfrastructureModule>();
            builder.RegisterModule<ProjectManipulationModule>();
            builder.RegisterModule<ReportsModule>();
            builder.RegisterModule<SnapshotPackagingModule>();
            builder.RegisterModule<SqlCommandExecutionModule>();
            builder.RegisterModule<SqlCompareModule>();
            builder.RegisterModule<StaticDataModule>();
            builder.RegisterModule<TransactSqlModule>();
            builder.RegisterModule<TransactSqlValidationModule>();
            builder.RegisterModule<VersioningProjectFilesystemModule>();
            builder.RegisterModule<VersioningProjectMigrationsModule>();
            builder.RegisterModule<VersioningProjectSqlCompareModule>();
        }
    }
}
