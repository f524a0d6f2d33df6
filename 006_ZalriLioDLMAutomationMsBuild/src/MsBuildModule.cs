using Autofac;
using Microsoft.Build.Locator;

namespace ZalriLio.DLMAutomation.MsBuild
{
    public class MsBuildModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            // MSBuild's assemblies are the installed SDK's; they must be located before any is loaded.
            if (!MSBuildLocator.IsRegistered && MSBuildLocator.CanRegister)
            {
                MSBuildLocator.RegisterDefaults();
            }
            // Registered with Autofac defaults, so every resolve gets a new loader and runner and
            // nothing is shared between callers.
            builder.RegisterType<MsBuildProjectLoader>().As<IMsBuildProjectLoader>();
            builder.RegisterType<MsBuildTaskRunner>().As<IMsBuildTaskRunner>();
        }
    }
}
