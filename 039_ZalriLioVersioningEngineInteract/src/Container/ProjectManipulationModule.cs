/*
 * Wires the project manipulation services into an Autofac container: validators, migration
 * loaders, the generator, file name generation, and ordering and saving strategies with their
 * factories. Every registration uses InstancePerLifetimeScope, so consumers resolving within one
 * lifetime scope share a single instance of each service. Several interfaces get three
 * implementations, each exposing a StrategyType. Each of these has a factory interface that
 * returns one implementation for given project settings.
 */
using Autofac;
using ZalriLio.Versioning.Engine.Interaction.ProjectManipulation.Baseline;
using ZalriLio.Versioning.Engine.Interaction.ProjectManipulation.Creation;
using ZalriLio.Versioning.Engine.Interaction.ProjectManipulation.DeploymentOrder;
using ZalriLio.Versioning.Engine.Interaction.ProjectManipulation.MigrationLoad;
using ZalriLio.Versioning.Engine.Interaction.ProjectManipulation.Validation;
using ZalriLio.Versioning.Engine.Api.VersioningProject;

namespace ZalriLio.Versioning.Engine.Interaction.ProjectManipulation.Container
{
    public sealed class ProjectManipulationModule : Module
    {
        /// <summary>
        /// Registration order matters where an interface has several implementations. For an
        /// IEnumerable request, Autofac returns all of them in this order. When the interface is
        /// resolved alone, it returns the last one registered.
        /// </summary>
        protected override void Load(ContainerBuilder builder)
        {
            // Validation
            builder.RegisterType<FilePrefixValidator>().As<IFilePrefixValidator>().InstancePerLifetimeScope();

            // Loaders
            builder.RegisterType<DeployChangesMigrationCollectionLoader>()
                .As<IMigrationCollectionLoader<DeployChangesMigration>>().InstancePerLifetimeScope();
            builder.RegisterType<DeployOnceMigrationCollectionLoader>()
                .As<IMigrationCollectionLoader<DeployOnceMigration>>().InstancePerLifetimeScope();

            //From New Migration location
            builder.RegisterType<FileNameBasedFileAndFolderValidator>()
                .As<IMigrationFileAndFolderValidator>().InstancePerLifetimeScope();
            builder.RegisterType<FilePathBasedFileAndFolderValidator>()
                .As<IMigrationFileAndFolderValidator>().InstancePerLifetimeScope();
            builder.RegisterType<SemanticVersioningFileAndFolderValidator>()
                .As<IMigrationFileAndFolderValidator>().InstancePerLifetimeScope();
            builder.RegisterType<MigrationFileAndFolderValidatorFactory>()
                .As<IMigrationFileAndFolderValidatorFactory>().InstancePerLifetimeScope();

            //Generators
            builder.RegisterType<MigrationGenerator>().As<IMigrationGenerator>().InstancePerLifetimeScope();

            //Migration Ordering Strategy
            builder.RegisterType<FileNameBasedOrderingStrategy>()
                .As<IMigrationOrderingStrategy>().InstancePerLifetimeScope();
            builder.RegisterType<FilePathBasedOrderingStrategy>()
                .As<IMigrationOrderingStrategy>().InstancePerLifetimeScope();
            builder.RegisterType<SemanticVersioningOrderingStrategy>()
                .As<IMigrationOrderingStrategy>().InstancePerLifetimeScope();
            builder.RegisterType<MigrationOrderingStrategyFactory>()
                .As<IMigrationOrderingStrategyFactory>().InstancePerLifetimeScope();

            //Saving Strategies
            builder.RegisterType<FileNameBasedSavingStrategy>()
                .As<IMigrationSavingStrategy>().InstancePerLifetimeScope();
            builder.RegisterType<FilePathBasedSavingStrategy>()
                .As<IMigrationSavingStrategy>().InstancePerLifetimeScope();
            builder.RegisterType<SemanticVersioningSavingStrategy>()
                .As<IMigrationSavingStrategy>().InstancePerLifetimeScope();
            builder.RegisterType<MigrationSavingStrategyFactory>()
                .As<IMigrationSavingStrategyFactory>().InstancePerLifetimeScope();

            // Migration file name generation
            builder.RegisterType<MigrationScriptFileNameGenerator>()
                .As<IMigrationScriptFileNameGenerator>().InstancePerLifetimeScope();

            // Order of programmable object deployment
            builder.RegisterType<ProgrammableObjectComparerFactory>()
                .As<IProgrammableObjectComparerFactory>().InstancePerLifetimeScope();

            // PRojects File System Scripts
            builder.RegisterType<ScriptsLoader>().As<IScriptsLoader>().InstancePerLifetimeScope();

            // Scripts File System Validators
            builder.RegisterType<BaselineValidator>().As<IScriptsValidator>().InstancePerLifetimeScope();
            builder.RegisterType<DuplicateIdChecker>().As<IScriptsValidator>().InstancePerLifetimeScope();

            // The unknown-migration loader reports each loaded file through one of two callbacks,
            // one for migrations and one for programmable objects.
            builder.RegisterType<UnknownMigrationLoader>().As<IUnknownMigrationLoader>().InstancePerLifetimeScope();
        }
    }
}
