/*
 * Autofac module that registers the SQL data script cleaner and formatter under their interfaces,
 * with one instance shared per lifetime scope.
 */
using Autofac;

namespace ZalriLio.Versioning.Core.SqlCompare.Container
{
    public sealed class SqlCompareModule
        : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<CompareDataScriptCleaner>().As<ICompareDataScriptCleaner>().InstancePerLifetimeScope();
            builder.RegisterType<CompareDataScriptFormatter>().As<ICompareDataScriptFormatter>().InstancePerLifetimeScope();
        }
    }
}
