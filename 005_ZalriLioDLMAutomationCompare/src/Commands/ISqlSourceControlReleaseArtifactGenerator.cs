/*
 * Contract for generating a database release from one source schema measured against a list of
 * target schemas.
 */
using System.Collections.Generic;
using ZalriLio.DLMAutomation.Compare.Domain.ReleaseArtifacts;
using ZalriLio.DLMAutomation.Compare.SchemaSources;
using ZalriLio.DLMAutomation.Shared.Domain;

namespace ZalriLio.DLMAutomation.Compare.Commands
{
    public interface ISqlSourceControlReleaseArtifactGenerator
    {
        /// <summary>
        /// Besides filter path, compare options and isolation level, it takes flags for static
        /// data, identical objects in the report, additional objects and parser errors, an abort
        /// callback and an abort warning level.
        /// </summary>
        DatabaseRelease GenerateReleaseArtifact (IList<ISchemaSource> targetSchemaSources,
            ISchemaSource sourceSchemaSource,
            string filterFilePath,
            string sqlCompareOptions,
            TransactionIsolationLevel transactionIsolationLevel,
            bool ignoreStaticData,
            bool includeIdenticalObjectsInReport,
            bool ignoreAdditional,
            System.Action checkForAbort,
            bool ignoreParserErrors,
            WarningSeverity abortOnWarningLevel);
    }
}
