/*
 * Autofac module wiring usage reporting. It registers the product and feature reporters, the
 * session they report through and the licensing facade that session reads at start-up.
 */
using Autofac;
using ZalriLio.Usage.Client;
using ZalriLio.DLMAutomation.Shared.FUR;
using ZalriLio.DLMAutomation.Shared.Licensing;

namespace ZalriLio.DLMAutomation.Shared.Modules
{
    internal class UsageReportingModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder
                .RegisterType<ProductUsageReporter>()
                .As<IProductUsageReporter>();
            builder
                .RegisterType<FeatureUsageReporter>()
                .As<IFeatureUsageReporter>();
            // Autofac's default constructor finder considers only public constructors, so this
            // builds the UsageSession with the default licence-reading factory.
            builder
                .RegisterType<UsageSession>().As<IUsageSession>();
            builder
                .RegisterType<AutomationLicensingClientFacade>().As<IAutomationLicensingClientFacade>();
        }
    }
}
