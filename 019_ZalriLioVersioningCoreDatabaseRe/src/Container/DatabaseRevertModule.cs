/*
 * Registers DatabaseRevert with Autofac as the IDatabaseRevert implementation, one instance per
 * lifetime scope.
 */
using Autofac;

namespace ZalriLio.Versioning.Core.DatabaseRevert.Container
{
    public sealed class DatabaseRevertModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<DatabaseRevert>()
                   .As<IDatabaseRevert>()
                   .InstancePerLifetimeScope();
        }
    }
}
