using Autofac;
using ZalriLio.Versioning.Core.Infrastructure.Logging;
using ZalriLio.Versioning.Engine.Api;

namespace ZalriLio.Versioning.Core.Infrastructure.Container
{
    public sealed class InfrastructureModule : Module
    {
        /// <summary>
        /// The null logger is only a fallback: a logger the host registers wins.
        /// </summary>
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<NullLogger>().As<ILogger>().SingleInstance().PreserveExistingDefaults();
        }
    }
}
