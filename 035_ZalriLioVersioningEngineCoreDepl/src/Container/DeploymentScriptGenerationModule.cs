/*
 * Registers the deployment script generation components with Autofac, exposing each concrete type
 * only through its interface. Most use InstancePerLifetimeScope, so every resolution within one
 * lifetime scope shares a single instance. Registrations without a lifetime call fall back to
 * Autofac's default of a new instance per dependency. Registration order matters only where two
 * types are registered for the same service, as with the package-script migration renderers, where
 * a single resolve returns the one registered last.
 */
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.ChangeScripts;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.DriftCorrection;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.InternalSchema;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.InternalScripts;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.Logging;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.MarkAsDeployed;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.PackageScript;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.PatchScript;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.ScriptTemplate;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.ShadowDeploymentScript;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.VariableDefinitions;
using Autofac;

namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.Container
{
    public sealed class DeploymentScriptGenerationModule : Module
    {
        /// <summary>
        /// Autofac calls Load when this module is registered on a ContainerBuilder. Nothing here
        /// resolves anything, so dependencies between these types are only satisfied, or found
        /// missing, when a component is resolved.
        /// </summary>
        protected override void Load(ContainerBuilder builder)
        {
            // BaselineRenderer takes its ITemplateLibrary from the same lifetime scope, so it
            // shares that scope's TemplateLibrary instance with the other renderers.
            builder.RegisterType<BaselineRenderer>()
                .As<IBaselineRenderer>()
                .InstancePerLifetimeScope();

            builder.RegisterType<DatabaseCheckRenderer>()
                .As<IDatabaseCheckRenderer>()
                .InstancePerLifetimeScope();

            builder.RegisterType<DatabaseCreationGenerator>()
                .As<IDatabaseCreationGenerator>()
                .InstancePerLifetimeScope();

            builder.RegisterType<DriftCorrectionRenderer>()
                .As<IDriftCorrectionRenderer>()
                .InstancePerLifetimeScope();

            builder.RegisterType<FooterGenerator>()
                .As<IFooterGenerator>()
                .InstancePerLifetimeScope();

            builder.RegisterType<IncrementalMigrationHeaderAppender>()
                .As<IIncrementalMigrationHeaderAppender>()
                .InstancePerLifetimeScope();

            // No lifetime is given here, so every consumer of IInternalScriptPreambleGenerator
            // gets its own new instance.
            builder.RegisterType<InternalScriptPreambleGenerator>()
                .As<IInternalScriptPreambleGenerator>();

            builder.RegisterType<InternalTablesSetupGenerator>()
                .As<IInternalTablesSetupGenerator>()
                .InstancePerLifetimeScope();

            builder.RegisterType<ManagementBatchRenderer>()
                .As<IManagementBatchRenderer>();

            builder.RegisterType<MarkAsDeployedScriptGenerator>()
                .As<IMarkAsDeployedScriptGenerator>();

            builder.RegisterType<MarkAsDeployedScriptWriter>()
                .As<IMarkAsDeployedScriptWriter>();

            // This is also per dependency, yet each new MarkScriptsAsDeployedRenderer still
            // receives the scope's single TemplateLibrary, because that library is registered per
            // lifetime scope.
            builder.RegisterType<MarkScriptsAsDeployedRenderer>()
                .As<IMarkScriptsAsDeployedRenderer>();

            builder.RegisterType<MigrationRenderer>()
                .As<IMigrationRenderer>()
                .InstancePerLifetimeScope();

            builder.RegisterType<PackageScriptBatchWriter>()
                .As<IPackageScriptBatchWriter>()
                .InstancePerLifetimeScope();

            builder.RegisterType<PackageScriptGenerator>()
                .As<IPackageScriptGenerator>()
                .InstancePerLifetimeScope();

            // Two renderers are registered for
            // IPackageScriptMigrationRenderer<DeployOnceMigration>. A constructor that asks for
            // IEnumerable of that interface receives both, in registration order. A plain resolve
            // of the interface gets NoExecPackageScriptMigrationRenderer, the last one registered,
            // so swapping these two registrations changes that default.
            builder.RegisterType<ConditionalPackageScriptMigrationRenderer>()
                .As<IPackageScriptMigrationRenderer<Api.VersioningProject.DeployOnceMigration>>()
                .InstancePerLifetimeScope();

            builder.RegisterType<NoExecPackageScriptMigrationRenderer>()
                .As<IPackageScriptMigrationRenderer<Api.VersioningProject.DeployOnceMigration>>()
                .InstancePerLifetimeScope();

            // The generic factory is registered once per closed type: here for
            // DeployOnceMigration, and below for DeployChangesMigration.
            builder.RegisterType<PackageScriptMigrationRendererFactory<Api.VersioningProject.DeployOnceMigration>>()
                .As<IPackageScriptMigrationRendererFactory<Api.VersioningProject.DeployOnceMigration>>()
                .InstancePerLifetimeScope();

            // This is the same pairing as for DeployOnceMigration, applied to programmable
            // objects. NoExecPackageScriptProgrammableObjectRenderer is what a single resolve
            // returns, while an enumerable resolve returns both renderers.
            builder.RegisterType<ConditionalPackageScriptProgrammableObjectRenderer>()
                .As<IPackageScriptMigrationRenderer<Api.VersioningProject.DeployChangesMigration>>()
                .InstancePerLifetimeScope();

            builder.RegisterType<NoExecPackageScriptProgrammableObjectRenderer>()
                .As<IPackageScriptMigrationRenderer<Api.VersioningProject.DeployChangesMigration>>()
                .InstancePerLifetimeScope();

            builder.RegisterType<PackageScriptMigrationRendererFactory<Api.VersioningProject.DeployChangesMigration>>()
                .As<IPackageScriptMigrationRendererFactory<Api.VersioningProject.DeployChangesMigration>>()
                .InstancePerLifetimeScope();

            builder.RegisterType<PackageScriptManagementBatchRenderer>()
                .As<IPackageScriptManagementBatchRenderer>()
                .InstancePerLifetimeScope();

            builder.RegisterType<PackageScriptPreambleGenerator>()
                .As<IPackageScriptPreambleGenerator>()
                .InstancePerLifetimeScope();

            builder.RegisterType<PackageVersionRetriever>()
                .As<IPackageVersionRetriever>()
                .InstancePerLifetimeScope();

            // PatchChangeScriptWriter, PatchScriptPreambleGenerator and PatchScriptWriter get a
            // fresh instance per dependency, while PatchScriptGenerator between them is shared per
            // scope. Any per-scope component that takes one of these per-dependency types keeps
            // that one instance for the life of the scope.
            builder.RegisterType<PatchChangeScriptWriter>()
                .As<IPatchChangeScriptWriter>();

            builder.RegisterType<PatchScriptGenerator>()
                .As<IPatchScriptGenerator>()
                .InstancePerLifetimeScope();

            builder.RegisterType<PatchScriptPreambleGenerator>()
                .As<IPatchScriptPreambleGenerator>();

            builder.RegisterType<PatchScriptWriter>()
                .As<IPatchScriptWriter>();

            builder.RegisterType<PostScriptCombiner>()
                .As<IPostScriptCombiner>()
                .InstancePerLifetimeScope();

            builder.RegisterType<PreScriptCombiner>()
                .As<IPreScriptCombiner>()
                .InstancePerLifetimeScope();

            builder.RegisterType<PreserveSectionRenderer>()
                .As<IPreserveSectionRenderer>()
                .InstancePerLifetimeScope();

            builder.RegisterType<PrintStatementGenerator>()
                .As<IPrintStatementGenerator>()
                .InstancePerLifetimeScope();

            builder.RegisterType<ProgrammableObjectRenderer>()
                .As<IProgrammableObjectRenderer>()
                .InstancePerLifetimeScope();

            builder.RegisterType<ResyncScriptGenerator>()
                .As<IResyncScriptGenerator>()
                .InstancePerLifetimeScope();

            builder.RegisterType<ResyncScriptWriter>()
                .As<IResyncScriptWriter>()
                .InstancePerLifetimeScope();

            builder.RegisterType<RevertScriptGenerator>()
                .As<IRevertScriptGenerator>()
                .InstancePerLifetimeScope();

            builder.RegisterType<RevertScriptWriter>()
                .As<IRevertScriptWriter>()
                .InstancePerLifetimeScope();

            builder.RegisterType<ScriptCommentGenerator>()
                .As<IScriptCommentGenerator>()
                .InstancePerLifetimeScope();

            builder.RegisterType<ScriptExecutionRenderer>()
                .As<IScriptExecutionRenderer>()
                .InstancePerLifetimeScope();

            // ScriptMessageGenerator and its factory are both per dependency, so each resolve of
            // IScriptMessageGeneratorFactory yields a new factory.
            builder.RegisterType<ScriptMessageGenerator>()
                .As<IScriptMessageGenerator>();

            builder.RegisterType<ScriptMessageGeneratorFactory>()
                .As<IScriptMessageGeneratorFactory>();

            // The three shadow deployment types are all registered per dependency.
            builder.RegisterType<ShadowDeploymentChangeScriptWriter>()
                .As<IShadowDeploymentChangeScriptWriter>();

            builder.RegisterType<ShadowDeploymentScriptGenerator>()
                .As<IShadowDeploymentScriptGenerator>();

            builder.RegisterType<ShadowDeploymentScriptWriter>()
                .As<IShadowDeploymentScriptWriter>();

            // There is one TemplateLibrary per lifetime scope. Every component in the scope that
            // takes ITemplateLibrary is handed this same instance, whatever its own lifetime.
            builder.RegisterType<TemplateLibrary>()
                .As<ITemplateLibrary>()
                .InstancePerLifetimeScope();

            builder.RegisterType<TransactionalContentWriter>()
                .As<ITransactionalContentWriter>()
                .InstancePerLifetimeScope();

            // Only this one type is registered for IVariableDefinitionRetriever in this module, so
            // its position in the list does not affect what a resolve returns.
            builder.RegisterType<VariableDefinitionRetriever>()
                .As<IVariableDefinitionRetriever>()
                .InstancePerLifetimeScope();
        }
    }
}
