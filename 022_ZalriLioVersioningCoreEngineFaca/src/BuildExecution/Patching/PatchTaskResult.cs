/*
 * Patch task result: only TaskResult's Succeeded flag, under its own type.
 */
namespace ZalriLio.Versioning.Core.BuildExecution.Patching
{
    public class PatchTaskResult : TaskResult
    {
    }
}
