/*
 * Assembles a regex that matches a Migration tag whose attributes are name="value" or name='value'
 * pairs, either self-closed or followed by a Migration end tag. For example, a Migration tag with
 * ID="a" and TransactionHandling='Custom' followed by /> matches, while an unquoted value such as
 * ID=a stops the match.
 */
namespace ZalriLio.Versioning.Engine.Core.Filesystem.Metadata
{
    internal sealed class MigrationMetadataRegexPatternProvider : IMigrationMetadataRegexPatternProvider
    {
        private const string AttributeNamePattern = @"\w+";
        private const string SingleQuoteAttributeValuePattern = @"[^']*";
        private const string DoubleQuoteAttributeValuePattern = @"[^""]*";
        private static readonly string AttributeValuePatternInQuotes = $@"(?:'{SingleQuoteAttributeValuePattern}'|""{DoubleQuoteAttributeValuePattern}"")";
        private static readonly string AttributePattern = $@"{AttributeNamePattern}\s*=\s*{AttributeValuePatternInQuotes}";
        private static readonly string AttributesPattern = $@"(?:\s+{AttributePattern})*";
        private static readonly string CloseTagPattern = @"</\s*Migration\s*>";
        /// <summary>
        /// Without the Singleline option, .* cannot cross a line break, so an open tag and its end
        /// tag must share a line; being greedy, it runs to the last end tag on that line.
        /// </summary>
        private static readonly string MetadataPattern = $@"<Migration{AttributesPattern}\s*(?:/>|>.*{CloseTagPattern})";

        public string GetMigrationMetadataRegexPattern()
        {
            return MetadataPattern;
        }
    }
}
