using System.Linq;
using System.Text.RegularExpressions;
using ZalriLio.Versioning.Engine.Api.VersioningProject;

namespace ZalriLio.Versioning.Engine.Core.Filesystem.Metadata
{
    internal sealed class SqlAwareMigrationMetadataReader : ISqlAwareMigrationMetadataReader
    {
        private const string MetadataCaptureGroup = "migrationMetadata";

        private readonly IMigrationMetadataReader _migrationMetadataReader;
        private readonly IMigrationMetadataRegexPatternProvider _migrationMetadataRegexPatternProvider;
        private readonly IMigrationMetadataScriptHeaderWrapper _migrationMetadataScriptHeaderWrapper;

        public SqlAwareMigrationMetadataReader(IMigrationMetadataRegexPatternProvider migrationMetadataRegexPatternProvider, IMigrationMetadataScriptHeaderWrapper migrationMetadataScriptHeaderWrapper, IMigrationMetadataReader migrationMetadataReader)
        {
            _migrationMetadataRegexPatternProvider = migrationMetadataRegexPatternProvider;
            _migrationMetadataScriptHeaderWrapper = migrationMetadataScriptHeaderWrapper;
            _migrationMetadataReader = migrationMetadataReader;
        }
        /// <summary>
        /// Uses only the first comment match; an empty capture when none matches yields default
        /// metadata with an empty ID.
        /// </summary>
        public MigrationMetadata ReadMigrationMetadata(string sql, DatabaseProjectSettings settings)
        {
            var regexMatch = GetMetadataRegex().Match(sql);
            var metadataString = regexMatch.Groups[MetadataCaptureGroup].Value;

            return _migrationMetadataReader.ReadMigrationMetadata(metadataString, settings);
        }
        
        /// <summary>
        /// Parses the migration metadata blocks matched in the provided script, returning the first valid metadata block.
        /// </summary>
        /// <param name="sql">Script contents to be parsed for migration metadata</param>
        /// <param name="settings">Configuration for the current project</param>
        /// <exception cref="MigrationMetadataNoValidIdException">Thrown when no valid Guids are detected within the Migration Metadata contents</exception>
        public MigrationMetadata ReadFirstMigrationMetadataContainingValidId(string sql, DatabaseProjectSettings settings)
        {
            // Deferred query; matches are evaluated only as the metadata reader enumerates them.
            var matchResults = GetMetadataRegex().Matches(sql)
                .Cast<Match>()
                .Select(match => match.Groups[MetadataCaptureGroup].Value);

            return _migrationMetadataReader.ReadFirstMigrationMetadataContainingValidId(matchResults, settings);
        }

        private Regex GetMetadataRegex()
        {
            var commentPrefixPattern = _migrationMetadataScriptHeaderWrapper.GetSqlScriptCommentPrefixRegexPattern();
            var metadataPattern = _migrationMetadataRegexPatternProvider.GetMigrationMetadataRegexPattern();

            // Multiline option, so ^ in the comment prefix anchors to the start of any line
            // in the script; the header may appear on any line and several may be matched.
            return new Regex(commentPrefixPattern + $"(?<{MetadataCaptureGroup}>" + metadataPattern + ")", RegexOptions.Multiline);
        }
    }
}
