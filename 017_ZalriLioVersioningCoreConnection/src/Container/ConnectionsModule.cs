/*
 * Registers the connection services with Autofac, each under its interface, so consumers depend
 * only on the interfaces. The two Azure strategies take a connection info value in their
 * constructors and are not registered here.
 */
using Autofac;
using ZalriLio.Versioning.Core.Connections.ConnectionStrategies;

namespace ZalriLio.Versioning.Core.Connections.Container
{
    public sealed class ConnectionsModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            // InstancePerLifetimeScope gives every resolution within one lifetime scope the same
            // instance, while separate scopes get separate ones.
            builder.RegisterType<ConnectionTester>().As<IConnectionTester>().InstancePerLifetimeScope();
            builder.RegisterType<DatabaseConnectionInfoFactory>().As<IDatabaseConnectionInfoFactory>().InstancePerLifetimeScope();
            builder.RegisterType<DatabaseConnectionStrategyFactory>().As<IDatabaseConnectionStrategyFactory>().InstancePerLifetimeScope();
            builder.RegisterType<DatabaseExistenceChecker>().As<IDatabaseExistenceChecker>().InstancePerLifetimeScope();
            builder.RegisterType<DatabaseFileInfoRetriever>().As<IDatabaseFileInfoRetriever>().InstancePerLifetimeScope();
            builder.RegisterType<DatabaseServerInformationRetriever>().As<IDatabaseServerInformationRetriever>().InstancePerLifetimeScope();
        }
    }
}
