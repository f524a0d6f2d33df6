using Autofac;

namespace ZalriLio.DLMAutomation.MsBuild
{
    public class MsBuildModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            // Registered with Autofac defaults, so every resolve gets a new loader and runner and
            // nothing is shared between callers.
            builder.RegisterType<MsBuildProjectLoader>().As<IMsBuildProjectLoader>();
            builder.RegisterType<MsBuildTaskRunner>().As<IMsBuildTaskRunner>();
        }
    }
}
