using Autofac;
using ZalriLio.Versioning.Engine.Core.DatabaseInteraction.DatabaseIdentification;
using ZalriLio.Versioning.Engine.Core.DatabaseInteraction.InternalSchema;

namespace ZalriLio.Versioning.Engine.Core.DatabaseInteraction.Container
{
    /// <summary>
    /// Registers the database interaction services, one instance per lifetime scope.
    /// </summary>
    public sealed class DatabaseInteractionModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<AzureDatabaseChecker>().As<IAzureDatabaseChecker>().InstancePerLifetimeScope();
            builder.RegisterType<InternalSchemaInfoRetriever>().As<IInternalSchemaInfoRetriever>().InstancePerLifetimeScope();
        }
    }
}
