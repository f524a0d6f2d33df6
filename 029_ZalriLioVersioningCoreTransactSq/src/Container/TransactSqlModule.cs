/*
 * Registers the T-SQL script parser, the identifier factory and the writer with Autofac, each
 * against its interface and scoped per lifetime scope, so one instance is shared by everything
 * resolved within the same scope.
 */
using Autofac;

namespace ZalriLio.Versioning.Core.TransactSql.Container
{
    public sealed class TransactSqlModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder
                .RegisterType<RerunnableTransactSqlScriptParser>()
                .As<IRerunnableTransactSqlScriptParser>()
                .InstancePerLifetimeScope();

            builder
                .RegisterType<TransactSqlStatementFactory>()
                .As<ITransactSqlStatementFactory>()
                .InstancePerLifetimeScope();

            builder
                .RegisterType<TransactSqlWriter>()
                .As<ITransactSqlWriter>()
                .InstancePerLifetimeScope();
        }
    }
}
