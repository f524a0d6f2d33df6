/*
 * Wraps the engine's migration-log reader so that each query runs in its own engine, which is
 * disposed afterwards. GetSnapshot reports a missing state as null. HasStateChanged does the
 * reverse and turns a null expectation into an empty string before comparing. This lets a null
 * snapshot taken from an empty log be passed straight back in.
 */
using System;
using ZalriLio.Versioning.Engine.Api.ProjectDeployment;

namespace ZalriLio.DLMAutomation.ReadyRoll.MigrationLog
{
    internal class MigrationLogStateRetriever : IMigrationLogStateRetriever
    {
        public MigrationLogStateRetriever(Func<IReadyRollEngine> readyRollEngineFactory)
        {
            _readyRollEngineFactory = readyRollEngineFactory;
        }

        public string GetSnapshot(string connectionString, string migrationLogSchemaName)
        {
            using (var readyRollEngine = _readyRollEngineFactory.Invoke())
            {
                var migrationLogState = readyRollEngine.GetMigrationLogStateRetriever().GetState(connectionString, migrationLogSchemaName);
                if (string.IsNullOrEmpty(migrationLogState)) // Empty irrelevant
                    migrationLogState = null; // But display as null
                return migrationLogState;
            }
        }

        public MigrationLogStateComparisonResult HasStateChanged(string connectionString, string migrationLogSchemaName, string expectedMigrationLogState)
        {
            using (var readyRollEngine = _readyRollEngineFactory.Invoke())
            {
                // Reverses the null that GetSnapshot returns for an empty log, so the engine
                // always receives a non-null expected state.
                expectedMigrationLogState = expectedMigrationLogState ?? string.Empty;
                return readyRollEngine.GetMigrationLogStateRetriever().HasStateChanged(connectionString, migrationLogSchemaName, expectedMigrationLogState);
            }
        }

        /// <summary>
        /// Invoked on every call, so engines are never reused between queries.
        /// </summary>
        private readonly Func<IReadyRollEngine> _readyRollEngineFactory;
    }
}
