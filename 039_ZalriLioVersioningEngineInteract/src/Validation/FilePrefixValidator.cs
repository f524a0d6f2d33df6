/*
 * Checks that every given script file has the same padded numeric prefix length as the first one.
 * On a mismatch it throws one error that gives the count of mismatched files and names the first
 * script and the first mismatched script.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ZalriLio.Versioning.Engine.Api.Exceptions;
using ZalriLio.Versioning.Engine.Core.Filesystem.Migrations;

namespace ZalriLio.Versioning.Engine.Interaction.ProjectManipulation.Validation
{
    internal sealed class FilePrefixValidator : IFilePrefixValidator
    {
        private readonly IScriptFileNameParser _scriptFileNameParser;

        public FilePrefixValidator(IScriptFileNameParser scriptFileNameParser)
        {
            _scriptFileNameParser = scriptFileNameParser;
        }

        /// <summary>
        /// The collection must not be empty, because First throws on an empty collection. The
        /// callers shown here return early for that reason.
        /// </summary>
        public void ValidateFilePrefixLengthsEqual(IReadOnlyCollection<string> migrationScripts)
        {
            var firstMigration = Path.GetFileName(migrationScripts.First());
            var expectedPrefixLength = _scriptFileNameParser.GetFilePrefixPaddedStringLength(firstMigration);

            // Only file names are parsed, not directories. The first script is also compared with
            // itself, which always matches. For example, if the parser gives 3 for the first file
            // and 2 for two others, the count in the message is 2.
            var mismatchedMigrations = migrationScripts
                .Where(path => _scriptFileNameParser.GetFilePrefixPaddedStringLength(Path.GetFileName(path)) != expectedPrefixLength)
                .ToList();

            if (mismatchedMigrations.Count == 0)
            {
                return;
            }

            var conflict = Path.GetFileName(mismatchedMigrations.First());

            throw new VersioningEngineException($"The length of the numeric prefix for {mismatchedMigrations.Count} migration script(s) is inconsistent (eg. \"{firstMigration}\" vs \"{conflict}\"), which could lead to the scripts being executed in an unintended order. Please rename the file(s) to ensure that the prefix is consistent in length.");
        }
    }
}
