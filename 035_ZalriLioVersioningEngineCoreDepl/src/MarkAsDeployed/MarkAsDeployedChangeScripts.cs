/*
 * Collects the migrations and programmable objects that a mark-as-deployed script will record,
 * plus the last migration version, through a fluent builder. The builder accumulates items in
 * lists across calls, and Build hands them to a read-only instance.
 */
using System.Collections.Generic;
using ZalriLio.Versioning.Engine.Api.VersioningProject;

namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.MarkAsDeployed
{
    public sealed class MarkAsDeployedChangeScripts
    {
        public IReadOnlyCollection<DeployOnceMigration> Migrations { get; }
        public IReadOnlyCollection<DeployChangesMigration> ProgrammableObjects { get; }
        internal IMigrationVersion LastMigrationVersion { get; }

        private MarkAsDeployedChangeScripts(Builder builder)
        {
            // The built instance keeps references to the builder's own lists rather than copies,
            // so Set calls made on the same builder after Build also show up in the built object's
            // collections.
            Migrations = builder.Migrations;
            ProgrammableObjects = builder.ProgrammableObjects;
            LastMigrationVersion = builder.LastMigrationVersion;
        }

        public static Builder CreateBuilder() => new Builder();

        public sealed class Builder
        {
            private readonly List<DeployOnceMigration> _migrations = new List<DeployOnceMigration>();
            private readonly List<DeployChangesMigration> _programmableObjects = new List<DeployChangesMigration>();

            internal IReadOnlyCollection<DeployOnceMigration> Migrations => _migrations;
            internal IReadOnlyCollection<DeployChangesMigration> ProgrammableObjects => _programmableObjects;
            internal IMigrationVersion LastMigrationVersion { get; private set; }

            /// <summary>
            /// Appends rather than replaces, so calling it twice keeps both migrations, and
            /// duplicates are not filtered out.
            /// </summary>
            public Builder SetMigration(DeployOnceMigration migration)
            {
                _migrations.Add(migration);
                return this;
            }

            public Builder SetMigrations(IEnumerable<DeployOnceMigration> migrations)
            {
                // List.AddRange throws ArgumentNullException when migrations is null; an empty
                // sequence adds nothing.
                _migrations.AddRange(migrations);
                return this;
            }

            public Builder SetProgrammableObject(DeployChangesMigration programmableObject)
            {
                _programmableObjects.Add(programmableObject);
                return this;
            }

            public Builder SetProgrammableObjects(IEnumerable<DeployChangesMigration> programmableObjects)
            {
                _programmableObjects.AddRange(programmableObjects);
                return this;
            }

            public Builder SetLastMigrationVersion(IMigrationVersion lastMigrationVersion)
            {
                // Unlike the lists, this value is overwritten on each call and stays null if it is
                // never set.
                LastMigrationVersion = lastMigrationVersion;
                return this;
            }

            public MarkAsDeployedChangeScripts Build() => new MarkAsDeployedChangeScripts(this);
        }
    }
}
