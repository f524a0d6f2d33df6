/*
 * Single public entry point that registers every shared-library module, so a host registers only
 * this one.
 */
using Autofac;

namespace ZalriLio.DLMAutomation.Shared.Modules
{
    public class SharedModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            // Adds the six modules one by one. The types behind them stay internal while hosts can
            // still reach them through this module.
            builder.RegisterModule<ErrorReportingModule>();
            builder.RegisterModule<UsageReportingModule>();
            builder.RegisterModule<ProcessModule>();
            builder.RegisterModule<SessionModule>();
            builder.RegisterModule<SystemModule>();
            builder.RegisterModule<ProductInfoManagerModule>();
        }
    }
}
