/*
 * Contract for comparing a source schema with a target schema and returning compare output, shaped
 * by a filter, options, isolation level and flags for static data, additional objects and parser
 * errors.
 */
using ZalriLio.DLMAutomation.Compare.Domain;
using ZalriLio.DLMAutomation.Compare.SchemaSources;
using ZalriLio.DLMAutomation.Shared.Domain;

namespace ZalriLio.DLMAutomation.Compare.Compare
{
    public interface ICompareUpdateGenerator
    {
        CompareOutput GetUpdateFrom (ISchemaSource sourceSchema,
            ISchemaSource targetSchema,
            Filter filter,
            Options options,
            TransactionIsolationLevel transactionIsolationLevel,
            bool includeStaticData,
            bool ignoreAdditional,
            bool ignoreParserErrors);
    }
}
