/*
 * Internal string constants naming the Migration XML element and its ID, TransactionHandling,
 * Condition and InlineDependencies attributes, keeping each spelling in one place.
 */
namespace ZalriLio.Versioning.Engine.Core.Filesystem.Metadata
{
    internal static class MigrationMetadataXmlConstants
    {
        public const string MigrationElement = "Migration";
        public const string IdAttribute = "ID";
        public const string TransactionHandlingModeAttribute = "TransactionHandling";
        public const string ConditionAttribute = "Condition";
        public const string InlineDependenciesAttribute = "InlineDependencies";
    }
}
