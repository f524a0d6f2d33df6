using System.Threading;

namespace ZalriLio.Versioning.Core.BuildExecution
{
    /// <summary>
    /// Carries out one build task on a database project.
    /// </summary>
    public interface ITaskPerformer<in TRequest, out TResult>
        where TResult : TaskResult
    {
        TResult Execute(TRequest request, CancellationToken cancellationToken);
    }
}
