/*
 * Applies a function to every script in parallel with PLINQ, while AsOrdered keeps the results in
 * input order. File-level failures from the workers are merged into one FileException that lists
 * every error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalriLio.Versioning.Engine.Api.Exceptions;

namespace ZalriLio.Versioning.Engine.Core.Filesystem.Migrations
{
    internal sealed class ParallelScriptProcessor : IParallelScriptProcessor
    {
        public IReadOnlyCollection<TOutput> ProcessScripts<TInput, TOutput>(IEnumerable<TInput> inputScripts, Func<TInput, TOutput> action)
        {
            try
            {
                return inputScripts
                    .AsParallel().AsOrdered()
                    .Select(action)
                    .ToList();
            }
            catch (AggregateException aggregateException)
            {
                // PLINQ wraps worker exceptions in AggregateException, and Flatten unwraps nested
                // aggregates. Once any FileException is present, its errors are merged and other
                // exceptions in the same aggregate are dropped; otherwise the original aggregate
                // is rethrown.
                var fileExceptions = aggregateException.Flatten().InnerExceptions.OfType<FileException>().ToList();
                if (fileExceptions.Any())
                {
                    throw new FileException(
                        $"Error occurred when parsing scripts.",
                        fileExceptions.SelectMany(fe => fe.Errors).ToList());
                }
                throw;
            }
        }
    }
}
