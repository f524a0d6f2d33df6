/*
 * Registers CompareSnapshotGenerator with Autofac as the ICompareSnapshotGenerator service, with
 * one instance per lifetime scope.
 */
using Autofac;
using ZalriLio.Versioning.Core.VersioningProjectSqlCompare;

namespace ZalriLio.Versioning.Core.VersioningProjectSqlCompare.Container
{
    public sealed class VersioningProjectSqlCompareModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<CompareSnapshotGenerator>().As<ICompareSnapshotGenerator>().InstancePerLifetimeScope();
        }
    }
}
