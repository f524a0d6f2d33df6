/*
 * Immutable view of one __MigrationLog row, built by MigrationLogHelpers.GetAppliedMigrations,
 * which keeps only the row with the highest sequence number for each migration id.
 */
using System;

namespace ZalriLio.Versioning.Core.VersioningProjectMigrations
{
    public class MigrationLog
    {
        public MigrationLog(Guid migrationID, string scriptChecksum,
            string scriptFilename, DateTime completedAt,
            short deployed, int sequenceNumber)
        {
            MigrationID = migrationID;
            ScriptChecksum = scriptChecksum;
            ScriptFilename = scriptFilename;
            CompletedAt = completedAt;
            Deployed = deployed;
            SequenceNumber = sequenceNumber;
        }

        public Guid MigrationID { get; }

        public string ScriptChecksum { get; }

        public string ScriptFilename { get; }

        public DateTime CompletedAt { get; }

        /// <summary>
        /// Holds the log's deployed column cast to tinyint; the helpers read 1 as deployed and 2 as
        /// imported.
        /// </summary>
        public short Deployed { get; }

        public int SequenceNumber { get; }
    }
}
