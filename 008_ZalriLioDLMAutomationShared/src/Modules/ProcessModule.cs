/*
 * Autofac module binding the process launcher, helper and factory interfaces to their concrete
 * types. Each resolve yields a new instance under Autofac's default lifetime.
 */
using Autofac;
using ZalriLio.Shared.OSAbstractions.Process;
using ZalriLio.DLMAutomation.Shared.Process;

namespace ZalriLio.DLMAutomation.Shared.Modules
{
    internal class ProcessModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<ProcessLauncher>().As<IProcessLauncher>();
            builder.RegisterType<ProcessHelper>().As<IProcessHelper>();
            builder.RegisterType<ProcessFactory>().As<IProcessFactory>();
        }
    }
}
