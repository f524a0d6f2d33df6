/*
 * Registers the T-SQL validation services with an Autofac container, binding each concrete class
 * to the interface that other code resolves. Every registration uses InstancePerLifetimeScope, so
 * within one lifetime scope all consumers share a single instance of each service, and a new scope
 * gets fresh ones. Constructor dependencies such as ISqlValidator, IScriptBatchRenderer and
 * ISqlValidationExceptionHandler are supplied by Autofac from these registrations.
 */
using Autofac;
using ZalriLio.Versioning.Engine.Core.TransactSqlValidation.ChangeScriptValidation;
using ZalriLio.Versioning.Engine.Core.TransactSqlValidation.Parsing;
using ZalriLio.Versioning.Engine.Core.TransactSqlValidation.SqlCompare;
using ZalriLio.Versioning.Engine.Core.TransactSqlValidation.Validation;
using ZalriLio.Versioning.Engine.Core.TransactSqlValidation.Writing;
using ZalriLio.Versioning.Engine.Api.VersioningProject;

namespace ZalriLio.Versioning.Engine.Core.TransactSqlValidation.Container
{
    public sealed class TransactSqlValidationModule: Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<AdHocScriptValidator>().As<IAdHocScriptValidator>().InstancePerLifetimeScope();
            builder.RegisterType<ContextResetHeaderRemover>().As<IContextResetHeaderRemover>().InstancePerLifetimeScope();
            builder.RegisterType<DatabaseReferenceValidator>().As<IDatabaseReferenceValidator>().InstancePerLifetimeScope();
            builder.RegisterType<DefaultConstraintValidator>().As<IDefaultConstraintValidator>().InstancePerLifetimeScope();
            // The validator interface is generic over the migration kind, so deploy-changes and
            // deploy-once migrations each resolve to a different class through the closed generic
            // type.
            builder.RegisterType<ProgrammableObjectValidator>().As<IChangeScriptValidator<DeployChangesMigration>>().InstancePerLifetimeScope();
            builder.RegisterType<MigrationValidator>().As<IChangeScriptValidator<DeployOnceMigration>>().InstancePerLifetimeScope();
            builder.RegisterType<ScriptBatchRenderer>().As<IScriptBatchRenderer>().InstancePerLifetimeScope();
            builder.RegisterType<ScriptGeneratorFactory>().As<IScriptGeneratorFactory>().InstancePerLifetimeScope();
            builder.RegisterType<SqlValidationExceptionHandler>().As<ISqlValidationExceptionHandler>().InstancePerLifetimeScope();
            // SqlValidator is the service that MigrationValidator and AdHocScriptValidator call
            // for parsing and checks.
            builder.RegisterType<SqlValidator>().As<ISqlValidator>().InstancePerLifetimeScope();
            builder.RegisterType<SqlVersionRetriever>().As<ISqlVersionRetriever>().InstancePerLifetimeScope();
            builder.RegisterType<TransactionalStatementValidator>().As<ITransactionalStatementValidator>().InstancePerLifetimeScope();
            builder.RegisterType<TransactSqlScriptParser>().As<ITransactSqlScriptParser>().InstancePerLifetimeScope();
            builder.RegisterType<UseStatementValidator>().As<IUseStatementValidator>().InstancePerLifetimeScope();
        }
    }
}
