/*
 * Result of comparing migration log states: whether they are equal, plus the entries that are
 * missing and those that are additional. All three values are stored exactly as passed.
 */
using System.Collections.Generic;

namespace ZalriLio.Versioning.Engine.Api.ProjectDeployment
{
    public class MigrationLogStateComparisonResult
    {
        public MigrationLogStateComparisonResult(bool equal, IReadOnlyCollection<string> missing, IReadOnlyCollection<string> additional)
        {
            Equal = equal;
            Missing = missing;
            Additional = additional;
        }

        public bool Equal { get; }

        public IReadOnlyCollection<string> Missing { get; }

        public IReadOnlyCollection<string> Additional { get; }
    }
}
