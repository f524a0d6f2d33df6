/*
 * Registers the database sync services with Autofac, sharing one DatabaseSync and one
 * MarkAsDeployedService per lifetime scope behind their interfaces.
 */
using Autofac;

namespace ZalriLio.Versioning.Core.DatabaseSync.Container
{
    public sealed class DatabaseSyncModule : Autofac.Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<DatabaseSync>()
            .As<IDatabaseSync>()
            .InstancePerLifetimeScope();

            // Registered with no lifetime and no interface, so Autofac's default applies: each
            // resolve of the concrete type creates a new instance.
            builder.RegisterType<DatabaseOfflineSchemaModelSync>();

            builder.RegisterType<MarkAsDeployedService>()
            .As<IMarkAsDeployedService>()
            .InstancePerLifetimeScope();
        }
    }
}
