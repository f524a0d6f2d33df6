/*
 * Autofac module that supplies the console-based implementation wherever an error reporter is
 * requested.
 */
using Autofac;
using ZalriLio.DLMAutomation.Shared.Errors.Reporting;

namespace ZalriLio.DLMAutomation.Shared.Modules
{
    internal class ErrorReportingModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder
                .RegisterType<ConsoleErrorReporter>()
                .As<IErrorReporter>();
        }
    }
}
