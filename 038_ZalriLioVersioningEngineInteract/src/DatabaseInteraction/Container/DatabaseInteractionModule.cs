/*
 * Tells Autofac how to build five database services. Autofac runs Load when the module is
 * registered with a ContainerBuilder. Each internal class is mapped to the public interface that
 * callers resolve, so code outside the assembly reaches these services only through their
 * interfaces.
 */
using Autofac;
using ZalriLio.Versioning.Engine.Core.DatabaseInteraction.Connection;
using ZalriLio.Versioning.Engine.Core.DatabaseInteraction.DatabaseIdentification;
using ZalriLio.Versioning.Engine.Core.DatabaseInteraction.InternalSchema;
using ZalriLio.Versioning.Engine.Core.DatabaseInteraction.LocalDb;
using ZalriLio.Versioning.Engine.Core.DatabaseInteraction.SqlExecution;

namespace ZalriLio.Versioning.Engine.Core.DatabaseInteraction.Container
{
    /// <summary>
    /// Registers the database interaction services, one instance per lifetime scope.
    /// </summary>
    public sealed class DatabaseInteractionModule : Module
    {
        /// <summary>
        /// The registrations are independent of each other. If another class is later registered
        /// for one of these interfaces, Autofac makes that later registration the default.
        /// </summary>
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<AzureDatabaseChecker>().As<IAzureDatabaseChecker>().InstancePerLifetimeScope();
            builder.RegisterType<InternalSchemaInfoRetriever>().As<IInternalSchemaInfoRetriever>().InstancePerLifetimeScope();
            builder.RegisterType<ConnectionStringParser>().As<IConnectionStringParser>().InstancePerLifetimeScope();
            builder.RegisterType<LocalDbChecker>().As<ILocalDbChecker>().InstancePerLifetimeScope();
            builder.RegisterType<SqlExecutor>().As<ISqlExecutor>().InstancePerLifetimeScope();
        }
    }
}
