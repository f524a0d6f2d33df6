/*
 * Autofac module that registers the patch and deploy task performers under their ITaskPerformer
 * request and result types, so a caller resolves a performer by the task it handles, one instance
 * per lifetime scope.
 */
using Autofac;
using ZalriLio.Versioning.Core.BuildExecution.Deploying;
using ZalriLio.Versioning.Core.BuildExecution.Patching;

namespace ZalriLio.Versioning.Core.BuildExecution.Container
{
    public sealed class BuildExecutionModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<PatchTaskPerformer>().As<ITaskPerformer<PatchTaskRequest, PatchTaskResult>>().InstancePerLifetimeScope();
            builder.RegisterType<DeployTaskPerformer>().As<ITaskPerformer<DeployTaskRequest, TaskResult>>().InstancePerLifetimeScope();
        }
    }
}
