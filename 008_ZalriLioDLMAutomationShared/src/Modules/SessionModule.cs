/*
 * Autofac module exposing one shared session store instance to every resolver.
 */
using Autofac;
using ZalriLio.DLMAutomation.Shared.Session;

namespace ZalriLio.DLMAutomation.Shared.Modules
{
    internal class SessionModule : Autofac.Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            // RegisterInstance always hands back this same object.
            builder.RegisterInstance<ISessionStore>(SessionStore.StaticInstance).As<ISessionStore>();
        }
    }
}
