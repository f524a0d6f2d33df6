/*
 * Pairs a migration of any type T with the script batches parsed from it. Both values are stored
 * exactly as given, with no copying or checks.
 */
using System.Collections.Generic;

namespace ZalriLio.Versioning.Engine.Api.Validation
{
    public sealed class ParsedMigration<T>
    {
        public T Migration { get; }

        public IReadOnlyCollection<ParsedScriptBatch> ParsedBatches { get; }

        public ParsedMigration(T migration, IReadOnlyCollection<ParsedScriptBatch> parsedBatches)
        {
            Migration = migration;
            ParsedBatches = parsedBatches;
        }
    }
}
