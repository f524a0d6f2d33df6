/*
 * Holds the pre scripts, post scripts, migrations and programmable objects for one patch
 * deployment, and the baseline and last migration versions. It is assembled through a nested
 * fluent builder. The builder's Set methods append to private lists, except the two version
 * setters, which assign. Build passes the builder to the private constructor, which stores the
 * builder's list objects themselves, not copies. As a result, anything added to a builder after
 * Build also shows up in every instance already built from it.
 */
using System.Collections.Generic;
using ZalriLio.Versioning.Engine.Api.VersioningProject;

namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.PatchScript
{
    public sealed class PatchChangeScripts
    {
        public IReadOnlyCollection<PreScript> PreScripts { get; }
        public IReadOnlyCollection<PostScript> PostScripts { get; }

        /// <summary>
        /// Each entry here becomes its own rendered section in PatchChangeScriptWriter, with its
        /// own transaction mode.
        /// </summary>
        public IReadOnlyCollection<DeployOnceMigration> MigrationsToDeploy { get; }
        public IReadOnlyCollection<DeployChangesMigration> ProgrammableObjectsToDeploy { get; }
        /// <summary>
        /// These are not rendered as sections. PatchChangeScriptWriter hands them to the baseline
        /// renderer.
        /// </summary>
        public IReadOnlyCollection<DeployOnceMigration> MigrationsToMarkAsDeployed { get; }
        public IReadOnlyCollection<DeployChangesMigration> ProgrammableObjectsToMarkAsDeployed { get; }

        /// <summary>
        /// Both versions stay null unless their setters are called, because nothing in the builder
        /// assigns a default.
        /// </summary>
        public IMigrationVersion BaselineVersion { get; }
        public IMigrationVersion LastMigrationVersion { get; }

        private PatchChangeScripts(Builder builder)
        {
            PreScripts = builder.PreScripts;
            PostScripts = builder.PostScripts;
            MigrationsToDeploy = builder.MigrationsToDeploy;
            ProgrammableObjectsToDeploy = builder.ProgrammableObjectsToDeploy;
            MigrationsToMarkAsDeployed = builder.MigrationsToMarkAsDeployed;
            ProgrammableObjectsToMarkAsDeployed = builder.ProgrammableObjectsToMarkAsDeployed;
            BaselineVersion = builder.BaselineVersion;
            LastMigrationVersion = builder.LastMigrationVersion;
        }

        public static Builder CreateBuilder()
        {
            return new Builder();
        }

        /// <summary>
        /// No validation or de-duplication happens anywhere in the builder. The same migration
        /// added twice is kept twice.
        /// </summary>
        public sealed class Builder
        {
            private readonly List<PreScript> _preScripts = new List<PreScript>();
            private readonly List<PostScript> _postScripts = new List<PostScript>();
            private readonly List<DeployOnceMigration> _migrationsToDeploy = new List<DeployOnceMigration>();
            private readonly List<DeployChangesMigration> _programmableObjectsToDeploy = new List<DeployChangesMigration>();
            private readonly List<DeployOnceMigration> _migrationsToMarkAsDeployed = new List<DeployOnceMigration>();
            private readonly List<DeployChangesMigration> _programmableObjectsToMarkAsDeployed = new List<DeployChangesMigration>();

            internal IReadOnlyCollection<PreScript> PreScripts => _preScripts;
            internal IReadOnlyCollection<PostScript> PostScripts => _postScripts;
            internal IReadOnlyCollection<DeployOnceMigration> MigrationsToDeploy => _migrationsToDeploy;
            internal IReadOnlyCollection<DeployChangesMigration> ProgrammableObjectsToDeploy => _programmableObjectsToDeploy;
            internal IReadOnlyCollection<DeployOnceMigration> MigrationsToMarkAsDeployed => _migrationsToMarkAsDeployed;
            internal IReadOnlyCollection<DeployChangesMigration> ProgrammableObjectsToMarkAsDeployed => _programmableObjectsToMarkAsDeployed;
            internal IMigrationVersion BaselineVersion { get; private set; }
            internal IMigrationVersion LastMigrationVersion { get; private set; }

            /// <summary>
            /// Despite the name, each singular setter appends rather than replaces. Calling
            /// SetPreScript twice keeps both scripts, in call order. A null argument is stored as a
            /// null element.
            /// </summary>
            public Builder SetPreScript(PreScript preDeploymentScriptInfo)
            {
                _preScripts.Add(preDeploymentScriptInfo);
                return this;
            }

            /// <summary>
            /// AddRange throws ArgumentNullException when the sequence itself is null. A lazy
            /// sequence is enumerated here, once.
            /// </summary>
            public Builder SetPreScripts(IEnumerable<PreScript> preDeploymentScriptInfo)
            {
                _preScripts.AddRange(preDeploymentScriptInfo);
                return this;
            }

            public Builder SetPostScript(PostScript postDeploymentScriptInfo)
            {
                _postScripts.Add(postDeploymentScriptInfo);
                return this;
            }

            public Builder SetPostScripts(IEnumerable<PostScript> postDeploymentScriptInfo)
            {
                _postScripts.AddRange(postDeploymentScriptInfo);
                return this;
            }

            public Builder SetMigrationToDeploy(DeployOnceMigration migration)
            {
                _migrationsToDeploy.Add(migration);
                return this;
            }

            public Builder SetMigrationsToDeploy(IEnumerable<DeployOnceMigration> migrations)
            {
                _migrationsToDeploy.AddRange(migrations);
                return this;
            }

            public Builder SetMigrationToMarkAsDeployed(DeployOnceMigration migration)
            {
                _migrationsToMarkAsDeployed.Add(migration);
                return this;
            }

            public Builder SetMigrationsToMarkAsDeployed(IEnumerable<DeployOnceMigration> migrations)
            {
                _migrationsToMarkAsDeployed.AddRange(migrations);
                return this;
            }

            public Builder SetProgrammableObjectToDeploy(DeployChangesMigration programmableObject)
            {
                _programmableObjectsToDeploy.Add(programmableObject);
                return this;
            }

            public Builder SetProgrammableObjectsToDeploy(IEnumerable<DeployChangesMigration> programmableObjects)
            {
                _programmableObjectsToDeploy.AddRange(programmableObjects);
                return this;
            }

            public Builder SetProgrammableObjectToMarkAsDeployed(DeployChangesMigration programmableObject)
            {
                _programmableObjectsToMarkAsDeployed.Add(programmableObject);
                return this;
            }

            public Builder SetProgrammableObjectsToMarkAsDeployed(IEnumerable<DeployChangesMigration> programmableObjects)
            {
                _programmableObjectsToMarkAsDeployed.AddRange(programmableObjects);
                return this;
            }

            /// <summary>
            /// The version setters overwrite, so the last call wins.
            /// </summary>
            public Builder SetBaselineVersion(IMigrationVersion baselineVersion)
            {
                BaselineVersion = baselineVersion;
                return this;
            }

            public Builder SetLastMigrationVersion(IMigrationVersion lastMigrationVersion)
            {
                LastMigrationVersion = lastMigrationVersion;
                return this;
            }

            /// <summary>
            /// Build may be called more than once. Every instance it returns shares the same six
            /// lists.
            /// </summary>
            public PatchChangeScripts Build()
            {
                return new PatchChangeScripts(this);
            }
        }
    }
}
