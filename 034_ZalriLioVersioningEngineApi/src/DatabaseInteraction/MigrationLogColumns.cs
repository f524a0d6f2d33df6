/*
 * Supplies the fixed column names of the migration log table as read-only properties. Each getter
 * returns a constant string, so every instance yields the same names.
 */
namespace ZalriLio.Versioning.Engine.Api.DatabaseInteraction
{
    public sealed class MigrationLogColumns
    {
        /// <summary>
        /// Returns the same name as MigrationViewColumns.Id; Checksum likewise returns the same
        /// name as MigrationViewColumns.Checksum.
        /// </summary>
        public string Id
        {
            get{ return "migration_id"; }
        }

        public string Checksum
        {
            get{ return "script_checksum"; }
        }

        public string FileName
        {
            get{ return "script_filename"; }
        }

        public string SystemDateTime
        {
            get { return "complete_dt"; }
        }

        public string SystemUser
        {
            get { return "applied_by"; }
        }

        public string IsDeployed
        {
            get { return "deployed"; }
        }

        public string Version
        {
            get { return "version"; }
        }

        public string PackageVersion
        {
            get { return "package_version"; }
        }

        public string ReleaseVersion
        {
            get { return "release_version"; }
        }

        public string SequenceNumber
        {
            get { return "sequence_no"; }
        }
    }
}
