/*
 * Registers this assembly's services with Autofac so that consumers resolve them through their
 * interfaces. The Func<IReadyRollEngine> constructor parameters of the executors are filled by
 * Autofac's automatic factory support for the ReadyRollEngine registration. Because no sharing is
 * configured, each invocation of that factory builds a new engine.
 */
using Autofac;
using ZalriLio.DLMAutomation.ReadyRoll.Deploy;
using ZalriLio.DLMAutomation.ReadyRoll.MigrationLog;
using ZalriLio.DLMAutomation.ReadyRoll.Patch;
using ZalriLio.DLMAutomation.ReadyRoll.Project;

namespace ZalriLio.DLMAutomation.ReadyRoll.Modules
{
    /// <summary>
    /// Autofac Module that provides the service requested for ReadyRoll.
    /// </summary>
    public class ReadyRollModule : Autofac.Module
    {
        protected override void Load(ContainerBuilder builder)
        {

            builder.RegisterType<ProjectInstanceProvider>().As<IProjectInstanceProvider>();

            // Registered as itself because ProjectInstanceProvider takes the concrete builder
            // type.
            builder.RegisterType<ReadyRollProjectPropertiesBuilder>().AsSelf();
            builder.RegisterType<ReadyRollDatabaseProjectCreator>()
                .As<IReadyRollDatabaseProjectCreator>();
            builder.RegisterType<ReadyRollEngine>().As<IReadyRollEngine>();
            builder.RegisterType<PatchTaskExecutor>().As<IPatchTaskExecutor>();
            builder.RegisterType<DeployTaskExecutor>().As<IDeployTaskExecutor>();
            builder.RegisterType<MigrationLogStateRetriever>().As<IMigrationLogStateRetriever>();
        }
    }
}
