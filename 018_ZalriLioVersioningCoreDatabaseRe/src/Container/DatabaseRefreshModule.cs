/*
 * Registers the database refresh services with an Autofac container; most are exposed through
 * their interfaces and shared once per lifetime scope, so components resolved in the same scope
 * receive the same instance.
 */
using Autofac;

namespace ZalriLio.Versioning.Core.DatabaseRefresh.Container
{
    public sealed class DatabaseRefreshModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<ZalriLio.Versioning.Core.DatabaseRefresh.DatabaseRefresh>()
                .As<IDatabaseRefresh>()
                .InstancePerLifetimeScope();

            // No lifetime is set here, so Autofac's default applies and each resolution creates a
            // new instance.
            builder.RegisterType<DatabaseProjectSynchronization>()
                .As<IDatabaseProjectSynchronization>();

            builder.RegisterType<GeneratePatchScriptLogMessageWriter>()
                .As<IGeneratePatchScriptLogMessageWriter>()
                .InstancePerLifetimeScope();

            builder.RegisterType<PatchScriptStreamWriterFactory>()
                .As<IPatchScriptStreamWriterFactory>()
                .InstancePerLifetimeScope();

            // Registered only as its own concrete type, so consumers must depend on the class
            // rather than on an interface.
            builder.RegisterType<ProjectComparisonService>();
            builder.RegisterType<ProjectModelImporter>()
                .As<IProjectModelImporter>()
                .InstancePerLifetimeScope();

            builder.RegisterType<ShadowDeploymentService>()
                .As<IShadowDeploymentService>()
                .InstancePerLifetimeScope();

            builder.RegisterType<ShadowDeployTypeProvider>()
                .As<IShadowDeployTypeProvider>()
                .InstancePerLifetimeScope();
        }
    }
}
