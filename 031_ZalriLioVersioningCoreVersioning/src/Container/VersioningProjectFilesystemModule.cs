/*
 * Autofac module that registers ScriptFolderBuilder as IScriptFolderBuilder and the do-nothing
 * NullSourceControl as the ISourceControl it receives.
 */
namespace ZalriLio.Versioning.Core.VersioningProjectFilesystem.Container
{
    using Autofac;

    public sealed class VersioningProjectFilesystemModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<ScriptFolderBuilder>().As<IScriptFolderBuilder>();
            builder.RegisterType<NullSourceControl>().As<ISourceControl>();
        }
    }
}
