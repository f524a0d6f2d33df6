/*
 * Autofac module for operating-system and infrastructure services. The file system, database
 * connection factory and zipper are wired as decorators. Each gets a plain implementation
 * registered under the name "proxy", and the error-enhancing wrapper is registered as the
 * interface and given that named instance as its inner service. The remaining services are simple
 * one-to-one type registrations.
 */
using Autofac;
using Autofac.Core;
using ZalriLio.Shared.OSAbstractions.ComputerInfo;
using ZalriLio.Shared.OSAbstractions.Environment;
using ZalriLio.Shared.OSAbstractions.File;
using ZalriLio.Shared.OSAbstractions.Registry;
using ZalriLio.Shared.OSAbstractions.Time;
using ZalriLio.Shared.OSAbstractions.WindowsIdentity;
using ZalriLio.DLMAutomation.Shared.OS;
using ZalriLio.DLMAutomation.Shared.OS.Temp;
using ZalriLio.DLMAutomation.Shared.Sql;
using Environment = ZalriLio.Shared.OSAbstractions.Environment.Environment;

namespace ZalriLio.DLMAutomation.Shared.Modules
{
    internal class SystemModule : Autofac.Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            // Resolving IFileSystem yields an ErrorEnhancedFileSystem wrapping a FileSystem.
            RegisterDecorator<IFileSystem, ErrorEnhancedFileSystem, FileSystem>(builder);
            RegisterDecorator<IDbConnectionFactory, ErrorEnhancedDbConnectionFactory, DbConnectionFactory>(builder);
            RegisterDecorator<IZipper, ErrorEnhancedZipper, Zipper>(builder);
            builder.RegisterType<TemporaryFileFactory>().As<ITemporaryFileFactory>();
            builder.RegisterType<TemporaryFolderFactory>().As<ITemporaryFolderFactory>();
            builder.RegisterType<SystemClock>().As<IClock>();
            builder.RegisterType<Zipper>().As<IZipper>();
            builder.RegisterType<RegistryKeyFactory>().As<IRegistryKeyFactory>();
            builder.RegisterType<Environment>().As<IEnvironment>();
            builder.RegisterType<WindowsIdentityFactory>().As<IWindowsIdentityFactory>();
            builder.RegisterType<ComputerInfo>().As<IComputerInfo>();
            builder.RegisterType<DatabaseExistenceChecker>().As<IDatabaseExistenceChecker>();
        }

        private static void RegisterDecorator<TInterface, TDecorater, TBase>(ContainerBuilder builder) where TDecorater : TInterface where TBase : TInterface
        {
            // The base type is only reachable by this name, so it does not become the default for
            // the interface itself.
            builder.RegisterType<TBase>().Named<TInterface>("proxy");

            // ResolvedParameter.ForNamed fills the decorator's constructor parameter of type
            // TInterface with the named base instance. Without it Autofac would try to resolve the
            // decorator's own interface for that parameter.
            builder.RegisterType<TDecorater>()
                .As<TInterface>()
                .WithParameter(ResolvedParameter.ForNamed<TInterface>("proxy"));
        }
    }
}
