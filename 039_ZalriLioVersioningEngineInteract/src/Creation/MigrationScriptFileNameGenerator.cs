/*
 * Builds migration script file names in the form prefix_yyyyMMdd-HHmm_user.sql. The prefix is
 * either "1" padded to a requested width, or the last script's parsed prefix plus one, padded to
 * that script's original width. The time is the local time and the user is the current OS account
 * name, made safe for use in a file name.
 */
using System;
using System.IO;
using System.Linq;
using ZalriLio.Versioning.Engine.Api.Exceptions;
using ZalriLio.Versioning.Engine.Core.Filesystem.Migrations;

namespace ZalriLio.Versioning.Engine.Interaction.ProjectManipulation.Creation
{
    internal sealed class MigrationScriptFileNameGenerator : IMigrationScriptFileNameGenerator
    {
        private readonly IScriptFileNameParser _scriptFileNameParser;

        public MigrationScriptFileNameGenerator(IScriptFileNameParser scriptFileNameParser)
        {
            _scriptFileNameParser = scriptFileNameParser;
        }

        public string GenerateDefaultScriptFileName(int defaultPrefixLength)
        {
            // For example, a width of 4 gives the prefix "0001".
            return GenerateFileName("1".PadLeft(defaultPrefixLength, '0'));
        }

        public string GenerateNextMigrationScriptFileName(string lastMigrationFilePath)
        {
            return GenerateFileName(GetNextMigrationScriptNumericPrefix(lastMigrationFilePath));
        }

        private string GetNextMigrationScriptNumericPrefix(string lastMigrationFilePath)
        {
            var lastMigrationFileName = Path.GetFileName(lastMigrationFilePath);
            // The name is rejected before any parsing, so GetFilePrefix only ever sees names that
            // the parser accepts.
            if (_scriptFileNameParser.IsValidFileName(lastMigrationFileName) == false)
                throw new VersioningEngineException($"Error obtaining the next migration: the filename '{lastMigrationFileName}' does not start with a number, e.g. 0001_MyScript.sql");

            var filePrefix = _scriptFileNameParser.GetFilePrefix(lastMigrationFileName) + 1;
            var originalMigrationStringLength = _scriptFileNameParser.GetFilePrefixPaddedStringLength(lastMigrationFileName);
            // "0041_..." becomes 42, padded to "0042". PadLeft never truncates, so "9999_..."
            // becomes "10000", which is one character wider. This is why the saving strategies
            // sort by prefix width before name.
            return filePrefix.ToString().PadLeft(originalMigrationStringLength, '0');
        }

        private static string GenerateFileName(string nextFilePrefix)
        {
            // DateTime.Now is local time, truncated to the minute, so two scripts made in the same
            // minute by the same user differ only in their prefix.
            return $"{nextFilePrefix}_{DateTime.Now:yyyyMMdd-HHmm}_{GetSafeUsernameForFileName()}.sql";
        }

        private static string GetSafeUsernameForFileName(string username = "[current user]")
        {
            // The sentinel default means the name of the current OS user.
            if (username == "[current user]")
                username = Environment.UserName;
            // Spaces and underscores become hyphens, so underscores in the result only separate
            // the prefix, the timestamp and the user.
            return _getSafeFileNameString(username.Replace(' ', '-').Replace('_', '-'));
        }

        private static string _getSafeFileNameString(string input)
        {
            // Each character that Path.GetInvalidFileNameChars reports is replaced by a hyphen,
            // one character at a time.
            return Path.GetInvalidFileNameChars().Aggregate(input, (current, c) => current.Replace(c, '-'));
        }
    }
}
