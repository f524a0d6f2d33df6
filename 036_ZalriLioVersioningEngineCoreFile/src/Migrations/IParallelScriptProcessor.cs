using System;
using System.Collections.Generic;

namespace ZalriLio.Versioning.Engine.Core.Filesystem.Migrations
{
    /// <summary>
    /// Runs an action over scripts in parallel and returns the collected results.
    /// </summary>
    public interface IParallelScriptProcessor
    {
        // Although the results set needs to be repeatable in running projects we don't want
        // to spend the time sorting it back to file order, we can't rely on Parallel.For(Each)
        // to follow the order.
        IReadOnlyCollection<TOutput> ProcessScripts<TInput, TOutput>(IEnumerable<TInput> inputScripts, Func<TInput, TOutput> action);
    }
}
