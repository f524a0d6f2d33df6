/*
 * Autofac module registering the product information manager together with the environment-driven
 * feature flags, each as a new instance per dependency.
 */
using Autofac;
using ZalriLio.DLMAutomation.Shared.Features;
using ZalriLio.DLMAutomation.Shared.ProductInfo;

namespace ZalriLio.DLMAutomation.Shared.Modules
{
    internal class ProductInfoManagerModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder
                .RegisterType<ProductInfoManager>()
                .As<IProductInfoManager>();
            builder
                .RegisterType<FeatureFlags>()
                .As<IFeatureFlags>();
        }
    }
}
