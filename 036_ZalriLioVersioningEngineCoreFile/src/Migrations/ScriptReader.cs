/*
 * Reads a migration script file into its text plus a checksum computed with the encoding the
 * reader detected. ReadScriptAndHandleInlineDependencies also asks the caller's delegate for the
 * script's metadata. When that metadata enables inline dependencies, placeholders are replaced
 * with file bytes before the checksum is taken, so the checksum covers the adapted text rather
 * than the stored file.
 */
using System;
using System.IO;
using System.Text;
using ZalriLio.Versioning.Engine.Api.Filesystem;
using ZalriLio.Versioning.Engine.Api.VersioningProject;
using ZalriLio.Versioning.Engine.Core.Filesystem.Metadata;
using ZalriLio.Versioning.Engine.Core.Filesystem.Utilities;

namespace ZalriLio.Versioning.Engine.Core.Filesystem.Migrations
{
    internal sealed class ScriptReader : IScriptReader
    {
        private readonly IChecksumCalculator _checksumCalculator;

        private readonly IInlineDependencyHandler _inlineDependencyHandler;

        public ScriptReader(IChecksumCalculator checksumCalculator, IInlineDependencyHandler inlineDependencyHandler)
        {
            _checksumCalculator = checksumCalculator;
            _inlineDependencyHandler = inlineDependencyHandler;
        }

        public ScriptContents ReadScript(string filePath)
        {
            var fileAndEncoding = ReadFileAndEncoding(filePath);
            var scriptText = fileAndEncoding.Item1;
            var encoding = fileAndEncoding.Item2;

            var checksum = _checksumCalculator.GetScriptChecksum(scriptText, encoding);

            return new ScriptContents(scriptText, checksum);
        }

        public ScriptContents ReadScriptAndHandleInlineDependencies(string filePath, ProjectFileSystemInfo projectFileSystemInfo, Func<string, MigrationMetadata> getMetadata)
        {
            var fileAndEncoding = ReadFileAndEncoding(filePath);
            var scriptText = fileAndEncoding.Item1;
            var encoding = fileAndEncoding.Item2;

            // The delegate receives the raw file text, so metadata is read before any placeholders
            // are replaced.
            var metadata = getMetadata(scriptText);

            var scriptResult = HandleInlineDependencies(metadata, filePath, scriptText, projectFileSystemInfo);

            // Because the checksum is taken over the adapted text, rebuilding a referenced file
            // changes it even when the script file itself does not.
            var checksum = _checksumCalculator.GetScriptChecksum(scriptResult, encoding);

            return new ScriptContents(scriptResult, checksum);
        }

        private static Tuple<string, Encoding> ReadFileAndEncoding(string filePath)
        {
            string scriptContents;
            Encoding encoding;

            // With no encoding given, StreamReader assumes UTF-8 but detects a byte order mark, so
            // the reported encoding follows any BOM in the file.
            using (var scriptReader = new StreamReader(filePath))
            {
                try
                {
                    // Even if the file is already fully read, calling ReadToEnd is important
                    // Without this, CurrentEncoding is not set
                    scriptContents = scriptReader.ReadToEnd();
                    encoding = scriptReader.CurrentEncoding;
                }
                finally
                {
                    scriptReader.Close();
                }
            }
            return new Tuple<string, Encoding>(scriptContents, encoding);
        }

        private string HandleInlineDependencies(MigrationMetadata metadata, string migrationFilePath, string scriptText, ProjectFileSystemInfo projectFileSystemInfo)
        {
            // Scripts without the InlineDependencies flag are returned unchanged, and the output
            // folder is never listed.
            if (!metadata.InlineDependencies)
            {
                return scriptText;
            }
            return _inlineDependencyHandler.AdaptScriptTextForInlineDependencies(migrationFilePath, scriptText, projectFileSystemInfo);
        }
    }
}
