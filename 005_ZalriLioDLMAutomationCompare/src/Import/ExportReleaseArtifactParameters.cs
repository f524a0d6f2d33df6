/*
 * Carries the output path, format, force flag and abort callback for a release artifact export as
 * read-only values set once in the constructor.
 */
using System;

namespace ZalriLio.DLMAutomation.Compare.Import
{
    public class ExportReleaseArtifactParameters
    {
        public ExportReleaseArtifactParameters(string path, OutputFormat format, bool force, Action checkForAbort)
        {
            Path = path;
            Format = format;
            Force = force;
            CheckForAbort = checkForAbort;
        }

        public string Path { get; }

        public OutputFormat Format { get; }

        public bool Force { get; }

        public Action CheckForAbort { get; }
    }
}
