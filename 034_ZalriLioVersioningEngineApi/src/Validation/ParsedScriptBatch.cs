/*
 * Holds one parsed batch of script text together with its BatchType. Both are fixed at
 * construction and stored without checks.
 */
namespace ZalriLio.Versioning.Engine.Api.Validation
{
    public sealed class ParsedScriptBatch
    {
#pragma warning disable CA1034
        public string Contents { get; }
#pragma warning restore CA1034

        public BatchType BatchType { get; }

        public ParsedScriptBatch(string contents, BatchType batchType)
        {
            Contents = contents;
            BatchType = batchType;
        }
    }
}
