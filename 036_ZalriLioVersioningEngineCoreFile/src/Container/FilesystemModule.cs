/*
 * Autofac module that wires up the filesystem layer: each concrete class is registered against its
 * interface, so the container builds the object graph rather than the callers. Every registration
 * here uses InstancePerLifetimeScope, so within one lifetime scope all consumers of an interface
 * share one instance, and a separate scope gets its own. None of it takes effect until the module
 * is registered with a ContainerBuilder and the container is built.
 */
using System.Diagnostics.CodeAnalysis;
using Autofac;
using ZalriLio.Versioning.Engine.Core.Filesystem.Creation;
using ZalriLio.Versioning.Engine.Core.Filesystem.Metadata;
using ZalriLio.Versioning.Engine.Core.Filesystem.Migrations;
using ZalriLio.Versioning.Engine.Core.Filesystem.Scripts;
using ZalriLio.Versioning.Engine.Core.Filesystem.SemanticVersioning;
using ZalriLio.Versioning.Engine.Core.Filesystem.Settings;
using ZalriLio.Versioning.Engine.Core.Filesystem.Utilities;
using ZalriLio.Versioning.Engine.Core.Filesystem.Versioning;

namespace ZalriLio.Versioning.Engine.Core.Filesystem.Container
{
    /// <summary>
    /// Autofac calls Load when this module is registered with a ContainerBuilder.
    /// </summary>
    public sealed class FilesystemModule : Module
    {
        /// <summary>
        /// Load holds only registrations, and this attribute keeps it out of code-coverage
        /// measurement.
        /// </summary>
        [ExcludeFromCodeCoverage]
        protected override void Load(ContainerBuilder builder)
        {
            // IAssemblyVersionReader, IInlineDependencyHandler and IScriptFolderTypeRetriever are
            // internal interfaces, so code outside this assembly cannot normally name them and
            // reaches them through the public services that depend on them.
            builder.RegisterType<AssemblyVersionReader>().As<IAssemblyVersionReader>().InstancePerLifetimeScope();
            builder.RegisterType<ChecksumCalculator>().As<IChecksumCalculator>().InstancePerLifetimeScope();
            builder.RegisterType<DeployChangesMigrationLoader>().As<IDeployChangesMigrationLoader>().InstancePerLifetimeScope();
            builder.RegisterType<DeployOnceMigrationLoader>().As<IDeployOnceMigrationLoader>().InstancePerLifetimeScope();
            builder.RegisterType<DeterministicGuidGenerator>().As<IDeterministicGuidGenerator>().InstancePerLifetimeScope();
            builder.RegisterType<DirectoryStructureCreator>().As<IDirectoryStructureCreator>().InstancePerLifetimeScope();
            builder.RegisterType<FolderRetriever>().As<IFolderRetriever>().InstancePerLifetimeScope();
            builder.RegisterType<InlineDependencyHandler>().As<IInlineDependencyHandler>().InstancePerLifetimeScope();
            builder.RegisterType<MigrationMetadataFixer>().As<IMigrationMetadataFixer>().InstancePerLifetimeScope();
            builder.RegisterType<MigrationMetadataGenerator>().As<IMigrationMetadataGenerator>().InstancePerLifetimeScope();
            builder.RegisterType<MigrationMetadataReader>().As<IMigrationMetadataReader>().InstancePerLifetimeScope();
            builder.RegisterType<MigrationMetadataRegexPatternProvider>().As<IMigrationMetadataRegexPatternProvider>().InstancePerLifetimeScope();
            builder.RegisterType<MigrationMetadataScriptHeaderWrapper>().As<IMigrationMetadataScriptHeaderWrapper>().InstancePerLifetimeScope();
            builder.RegisterType<MigrationScriptWriter>().As<IMigrationScriptWriter>().InstancePerLifetimeScope();
            // This line and the next both register against IMigrationVersioningStrategy, so
            // resolving IEnumerable<IMigrationVersioningStrategy> yields both, in registration
            // order.
            builder.RegisterType<NoVersioningStrategy>().As<IMigrationVersioningStrategy>().InstancePerLifetimeScope();
            // Resolving the single interface returns the last registration,
            // SemanticVersioningStrategy, so swapping these two lines changes which strategy that
            // returns.
            builder.RegisterType<SemanticVersioningStrategy>().As<IMigrationVersioningStrategy>().InstancePerLifetimeScope();
            // The factory takes DatabaseProjectSettings and returns one
            // IMigrationVersioningStrategy, as its interface declares, and shares the same
            // per-scope lifetime.
            builder.RegisterType<MigrationVersioningStrategyFactory>().As<IMigrationVersioningStrategyFactory>().InstancePerLifetimeScope();
            builder.RegisterType<ParallelScriptProcessor>().As<IParallelScriptProcessor>().InstancePerLifetimeScope();
            builder.RegisterType<PostScriptLoader>().As<IPostScriptLoader>().InstancePerLifetimeScope();
            builder.RegisterType<PreScriptLoader>().As<IPreScriptLoader>().InstancePerLifetimeScope();
            builder.RegisterType<ScriptFileNameParser>().As<IScriptFileNameParser>().InstancePerLifetimeScope();
            builder.RegisterType<ScriptFileRetriever>().As<IScriptFileRetriever>().InstancePerLifetimeScope();
            builder.RegisterType<MigrationFolderRetriever>().As<IMigrationFolderRetriever>().InstancePerLifetimeScope();
            builder.RegisterType<ScriptFolderTypeRetriever>().As<IScriptFolderTypeRetriever>().InstancePerLifetimeScope();
            builder.RegisterType<ScriptReader>().As<IScriptReader>().InstancePerLifetimeScope();
            builder.RegisterType<ScriptTypeRetriever>().As<IScriptTypeRetriever>().InstancePerLifetimeScope();
            builder.RegisterType<SemanticVersionFolderRetriever>().As<ISemanticVersionFolderRetriever>().InstancePerLifetimeScope();
            builder.RegisterType<SemanticVersionParser>().As<ISemanticVersionParser>().InstancePerLifetimeScope();
            // The SQL-aware generator and reader work with SQL text, alongside the XML-oriented
            // MigrationMetadataGenerator and MigrationMetadataReader registered above.
            builder.RegisterType<SqlAwareMigrationMetadataGenerator>().As<ISqlAwareMigrationMetadataGenerator>().InstancePerLifetimeScope();
            builder.RegisterType<SqlAwareMigrationMetadataReader>().As<ISqlAwareMigrationMetadataReader>().InstancePerLifetimeScope();
        }
    }
}
