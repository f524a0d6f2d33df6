/*
 * Registers the MSBuild project-settings services with an Autofac container. These cover loading
 * and updating settings held as MSBuild properties, locating and saving projects, creating
 * database projects and project instances, default settings, migration inclusion validation and
 * connection details. Most types get one instance per lifetime scope, so services resolved in the
 * same scope share them.
 */
using Autofac;
using ZalriLio.Versioning.Core.MsBuild.VersioningProject.Settings;
using ZalriLio.Versioning.Core.MsBuild.VersioningProject.Validation;
using ZalriLio.Versioning.Engine.Api.Filesystem;

namespace ZalriLio.Versioning.Core.MsBuild.VersioningProject.Container
{
	public sealed class MsBuildVersioningProjectModule : Module
	{
		protected override void Load(ContainerBuilder builder)
		{
			builder.RegisterType<MsBuildSettingsConverter>().As<IMsBuildSettingsConverter>().InstancePerLifetimeScope();

			// One registration is exposed under two interfaces, so within a lifetime scope both
			// interfaces resolve to the same loader instance; the updater below works the same
			// way.
			builder.RegisterType<MsBuildSettingsLoader>()
				.As<ISettingsLoader>()
				.As<IMsBuildSettingsLoader>()
				.InstancePerLifetimeScope();

			builder.RegisterType<MsBuildSettingsUpdater>()
				.As<IMsBuildSettingsUpdater>()
				.As<ISettingsUpdater>()
				.InstancePerLifetimeScope();

			builder.RegisterType<DefaultMsBuildProjectSaver>()
				.As<IMsBuildProjectSaver>()
				.InstancePerLifetimeScope();

			builder.RegisterType<DefaultMsBuildProjectLocator>()
				.As<IMsBuildProjectLocator>()
				.InstancePerLifetimeScope();

			builder.RegisterType<DatabaseProjectFactory>()
				.As<IDatabaseProjectFactory>()
				.InstancePerLifetimeScope();

			builder.RegisterType<ProjectInstanceProvider>()
				.As<IProjectInstanceProvider>()
				.InstancePerLifetimeScope();

			builder.RegisterType<DefaultSettingsFactory>()
				.As<IDefaultSettingsFactory>()
				.InstancePerLifetimeScope();

			builder.RegisterType<MigrationInclusionValidator>()
				.As<IMigrationInclusionValidator>()
				.InstancePerLifetimeScope();

			// No lifetime is set here, so Autofac's default applies and each resolve creates a new
			// instance.
			builder.RegisterType<ConnectionDetailsProvider>()
				.As<IConnectionDetailsProvider>();

			// Handlers registered in this method make up the
			// IReadOnlyCollection<ILegacyPropertyHandler> taken by both the settings loader and
			// the updater, so adding one affects both loading and saving.
			RegisterLegacyPropertyHandlers(builder);
		}

		private static void RegisterLegacyPropertyHandlers(ContainerBuilder builder)
		{
			builder.RegisterType<MigrationOrderingPropertyHandler>()
				.As<ILegacyPropertyHandler>()
				.InstancePerLifetimeScope();
		}
	}
}
