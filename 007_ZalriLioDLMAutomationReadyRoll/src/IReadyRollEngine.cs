/*
 * Disposable engine handle that hands out the project provider, the patch and deploy task
 * performers, and a migration-log state reader. Callers in this assembly create one per operation
 * and dispose it afterwards.
 */
using System;
using ReadyRoll.MsBuild.Contracts;
using ZalriLio.Versioning.Core.BuildExecution;
using ZalriLio.Versioning.Core.BuildExecution.Deploying;
using ZalriLio.Versioning.Core.BuildExecution.Patching;
using ZalriLio.Versioning.Engine.Api;
using ZalriLio.Versioning.Engine.Api.ProjectDeployment;

namespace ZalriLio.DLMAutomation.ReadyRoll
{
    public interface IReadyRollEngine : IDisposable
    {
        IDatabaseProjectProvider GetDatabaseProjectProvider();
        ITaskPerformer<PatchTaskRequest, PatchTaskResult> GetPatchTaskPerformer();
        ITaskPerformer<DeployTaskRequest, TaskResult> GetDeployTaskPerformer();
        IMigrationLogStateRetriever GetMigrationLogStateRetriever();
    }
}
