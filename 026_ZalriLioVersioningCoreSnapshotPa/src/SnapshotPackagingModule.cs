/*
 * Autofac module that registers the NuGet packager, the package stream reader and the snapshot
 * comparison under their interfaces, each shared once per lifetime scope.
 */
using Autofac;
using ZalriLio.Versioning.Core.SnapshotPackaging.NuGet;

namespace ZalriLio.Versioning.Core.SnapshotPackaging
{
    public class SnapshotPackagingModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<SnapshotNuGetPackage>().As<ISnapshotPackage>().InstancePerLifetimeScope();
            builder.RegisterType<PackageStreamReader>().As<IPackageStreamReader>().InstancePerLifetimeScope();
            builder.RegisterType<SnapshotComparison>().As<ISnapshotComparison>().InstancePerLifetimeScope();
        }
    }
}
