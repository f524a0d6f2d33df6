/*
 * Autofac module that registers the SQLCMD script executor and its logging strategy, each created
 * once per lifetime scope and shared within it.
 */
using Autofac;
using ZalriLio.Versioning.Core.SqlCommandExecution.Logging;

namespace ZalriLio.Versioning.Core.SqlCommandExecution.Container
{
    public sealed class SqlCommandExecutionModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<SqlCmdExecutor>().As<ISqlCmdExecutor>().InstancePerLifetimeScope();
            builder.RegisterType<SqlCmdLoggingStrategy>().As<ISqlCmdLoggingStrategy>().InstancePerLifetimeScope();
        }
    }
}
