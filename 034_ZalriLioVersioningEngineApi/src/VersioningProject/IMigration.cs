/*
 * Contract for a migration: its file, metadata, script contents and a name for display.
 */
using System.IO;

namespace ZalriLio.Versioning.Engine.Api.VersioningProject
{
    public interface IMigration
    {
        FileInfo MigrationFile { get; }

        MigrationMetadata Metadata { get; }

        ScriptContents Contents { get; }

        string DisplayName { get; }
    }
}
