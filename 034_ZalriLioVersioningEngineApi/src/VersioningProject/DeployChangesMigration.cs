/*
 * Represents one deploy-changes script as an immutable object whose only constructor is private
 * and is fed by the nested Builder. A caller starts from CreateBuilder or ToBuilder and chains Set
 * calls, each storing one value and returning the same builder. Build then copies the builder's
 * current values into a new instance. No value is checked, so anything left unset stays null or
 * false.
 */
using System.IO;

namespace ZalriLio.Versioning.Engine.Api.VersioningProject
{
    public sealed class DeployChangesMigration : IMigration
    {
#pragma warning disable CA1034
        public FileInfo MigrationFile { get; }

        public MigrationMetadata Metadata { get; }

        public bool UsingStaticId { get; }

        public ScriptContents Contents { get; }

        public string DisplayName { get; }

        public bool Baseline { get; }
#pragma warning restore CA1034

        /// <summary>
        /// Copies each value out of the builder, so later Set calls on that builder leave instances
        /// that were already built unchanged.
        /// </summary>
        private DeployChangesMigration(Builder migrationBuilder)
        {
            MigrationFile = migrationBuilder.MigrationFile;
            Metadata = migrationBuilder.Metadata;
            UsingStaticId = migrationBuilder.UsingStaticId;
            Contents = migrationBuilder.Contents;
            DisplayName = migrationBuilder.DisplayName;
            Baseline = migrationBuilder.Baseline;
        }

        public override string ToString()
        {
#pragma warning disable CA1305
            // string.Format turns a null DisplayName into an empty string, so ToString returns ""
            // rather than null.
            return string.Format("{0}", DisplayName);
#pragma warning restore CA1305
        }

        /// <summary>
        /// Seeds a new builder with all six values of this instance. A call such as
        /// ToBuilder().SetBaseline(true).Build() therefore yields a new object and leaves this one
        /// as it was. The file, metadata and contents objects are shared by reference, not cloned.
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
            /// Internal getters let the private constructor read the values, while only the Set
            /// methods and the copying constructor write them.
            /// </summary>
            internal FileInfo MigrationFile { get; private set; }

            internal MigrationMetadata Metadata { get; private set; }

            internal bool UsingStaticId { get; private set; }

            internal ScriptContents Contents { get; private set; }

            internal string DisplayName { get; private set; }

            internal bool Baseline { get; private set; }

            internal Builder() { }

            internal Builder(DeployChangesMigration migration)
            {
                MigrationFile = migration.MigrationFile;
                Metadata = migration.Metadata;
                UsingStaticId = migration.UsingStaticId;
                Contents = migration.Contents;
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

            public Builder SetUsingStaticId(bool usingStaticId)
            {
                UsingStaticId = usingStaticId;
                return this;
            }

            public Builder SetContents(ScriptContents contents)
            {
                Contents = contents;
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

            public DeployChangesMigration Build()
            {
                return new DeployChangesMigration(this);
            }
        }
    }
}
