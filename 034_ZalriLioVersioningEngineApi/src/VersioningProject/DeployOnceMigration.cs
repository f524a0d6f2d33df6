/*
 * Represents one deploy-once migration script with its file, metadata, contents, version, display
 * name and baseline flag. Instances are immutable and come only from the nested Builder's Build
 * method. A builder comes from CreateBuilder, which starts it blank, or from ToBuilder, which
 * copies an existing migration. Each Set call stores one value and returns the same builder so
 * calls can be chained. Nothing is validated, so unset values stay null or false.
 */
using System.IO;

namespace ZalriLio.Versioning.Engine.Api.VersioningProject
{
    public sealed class DeployOnceMigration : IMigration
    {
#pragma warning disable CA1034
        public FileInfo MigrationFile { get; }

        public MigrationMetadata Metadata { get; }

        public ScriptContents Contents { get; }

        public IMigrationVersion Version { get; }

        public string DisplayName { get; }

        public bool Baseline { get; }
#pragma warning restore CA1034

        /// <summary>
        /// Reads every value from the builder at this moment, so the same builder can be changed
        /// and built again without affecting this instance.
        /// </summary>
        private DeployOnceMigration(Builder migrationBuilder)
        {
            MigrationFile = migrationBuilder.MigrationFile;
            Metadata = migrationBuilder.Metadata;
            Contents = migrationBuilder.Contents;
            Version = migrationBuilder.Version;
            DisplayName = migrationBuilder.DisplayName;
            Baseline = migrationBuilder.Baseline;
        }

        public override string ToString()
        {
#pragma warning disable CA1305
            // A null DisplayName is formatted as an empty string, so ToString never returns null.
            return string.Format("{0}", DisplayName);
#pragma warning restore CA1305
        }

        /// <summary>
        /// Copies all six values into a fresh builder, so a call such as
        /// ToBuilder().SetVersion(v).Build() produces a new migration and leaves this one
        /// untouched. The referenced objects themselves are shared, not cloned.
        /// </summary>
        public Builder ToBuilder()
        {
            return new Builder(this);
        }

        public static Builder CreateBuilder()
        {
            return new Builder();
        }

        public sealed class Builder
        {
            /// <summary>
            /// Writes happen only through the Set methods and the copying constructor. The private
            /// constructor of the outer class reads these internal getters.
            /// </summary>
            internal FileInfo MigrationFile { get; private set; }

            internal MigrationMetadata Metadata { get; private set; }

            internal ScriptContents Contents { get; private set; }

            internal IMigrationVersion Version { get; private set; }

            internal string DisplayName { get; private set; }

            internal bool Baseline { get; private set; }

            internal Builder() { }

            internal Builder(DeployOnceMigration migration)
            {
                MigrationFile = migration.MigrationFile;
                Metadata = migration.Metadata;
                Contents = migration.Contents;
                Version = migration.Version;
                DisplayName = migration.DisplayName;
                Baseline = migration.Baseline;
            }

            public Builder SetFile(FileInfo migrationFile)
            {
                MigrationFile = migrationFile;
                return this;
            }

            public Builder SetMetadata(MigrationMetadata metadata)
            {
                Metadata = metadata;
                return this;
            }

            public Builder SetContents(ScriptContents contents)
            {
                Contents = contents;
                return this;
            }

            public Builder SetVersion(IMigrationVersion version)
            {
                Version = version;
                return this;
            }

            public Builder SetDisplayName(string displayName)
            {
                DisplayName = displayName;
                return this;
            }

            public Builder SetBaseline(bool baseline)
            {
                Baseline = baseline;
                return this;
            }

            public DeployOnceMigration Build()
            {
                return new DeployOnceMigration(this);
            }
        }
    }
}
