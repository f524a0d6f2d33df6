/*
 * Names the two ways package script batches can be wrapped, with fixed values 0 and 1.
 */
namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.PackageScript
{
    public enum PackageScriptBatchExecutionStrategy
    {
        WrapInExecuteConditionally = 0,
        WrapInExecuteWithSingleSetNoExec = 1
    }
}
