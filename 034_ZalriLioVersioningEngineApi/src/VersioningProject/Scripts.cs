/*
 * Groups a project's pre- and post-deployment scripts, its deploy-once migrations, its
 * deploy-changes migrations for programmable objects, and its baseline and last migration
 * versions. Scripts itself exposes only read-only views and is made through the nested Builder,
 * obtained from CreateBuilder or ToBuilder. The builder's collection Set methods append rather
 * than replace, and ClearProgrammableObjects is the only way to remove entries. Build hands the
 * builder's own lists to the new Scripts instead of copying them.
 */
using System.Collections.Generic;

namespace ZalriLio.Versioning.Engine.Api.VersioningProject
{
    public sealed class Scripts
    {
#pragma warning disable CA1034
        public IReadOnlyCollection<PreScript> PreScripts { get; }

        public IReadOnlyCollection<PostScript> PostScripts { get; }

        public IReadOnlyCollection<DeployOnceMigration> Migrations { get; }

        public IReadOnlyCollection<DeployChangesMigration> ProgrammableObjects { get; }

        public IMigrationVersion BaselineVersion { get; }

        public IMigrationVersion LastMigrationVersion { get; }
#pragma warning restore CA1034

        /// <summary>
        /// Stores the builder's list objects directly, so items added to that same builder after
        /// Build also appear in this instance's collections.
        /// </summary>
        private Scripts(Builder builder)
        {
            PreScripts = builder.PreScripts;
            PostScripts = builder.PostScripts;
            Migrations = builder.Migrations;
            ProgrammableObjects = builder.ProgrammableObjects;
            BaselineVersion = builder.BaselineVersion;
            LastMigrationVersion = builder.LastMigrationVersion;
        }

        /// <summary>
        /// The new builder copies the elements into lists of its own, so changes made through it
        /// never alter this instance. For example,
        /// ToBuilder().ClearProgrammableObjects().SetProgrammableObjects(updated).Build() swaps
        /// only the programmable objects and keeps the other three collections and both versions.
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
            /// Each list is created once and never reassigned, and the read-only property next to
            /// it exposes that same object.
            /// </summary>
            private readonly List<PreScript> _preScripts = new List<PreScript>();
            internal IReadOnlyCollection<PreScript> PreScripts => _preScripts;

            private readonly List<PostScript> _postScripts = new List<PostScript>();
            internal IReadOnlyCollection<PostScript> PostScripts => _postScripts;

            private readonly List<DeployOnceMigration> _migrations = new List<DeployOnceMigration>();
            internal IReadOnlyCollection<DeployOnceMigration> Migrations => _migrations;

            private readonly List<DeployChangesMigration> _programmableObjects = new List<DeployChangesMigration>();
            internal IReadOnlyCollection<DeployChangesMigration> ProgrammableObjects => _programmableObjects;

            internal IMigrationVersion BaselineVersion { get; private set; }

            internal IMigrationVersion LastMigrationVersion { get; private set; }

            internal Builder() { }

            internal Builder(Scripts scripts)
            {
                _preScripts.AddRange(scripts.PreScripts);
                _postScripts.AddRange(scripts.PostScripts);
                _migrations.AddRange(scripts.Migrations);
                _programmableObjects.AddRange(scripts.ProgrammableObjects);
                BaselineVersion = scripts.BaselineVersion;
                LastMigrationVersion = scripts.LastMigrationVersion;
            }

            /// <summary>
            /// Adds one pre-script at the end despite the Set name. A null item is stored as it is,
            /// and insertion order is kept.
            /// </summary>
            public Builder SetPreScript(PreScript preDeploymentScriptInfo)
            {
                _preScripts.Add(preDeploymentScriptInfo);
                return this;
            }

            /// <summary>
            /// Appends to any pre-scripts already present, so passing the same items twice stores
            /// them twice. A null sequence makes AddRange throw ArgumentNullException.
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

            public Builder SetMigration(DeployOnceMigration migration)
            {
                _migrations.Add(migration);
                return this;
            }

            public Builder SetMigrations(IEnumerable<DeployOnceMigration> migrations)
            {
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

            /// <summary>
            /// Empties only the programmable-object list; the other three lists have no matching
            /// clear method.
            /// </summary>
            public Builder ClearProgrammableObjects()
            {
                _programmableObjects.Clear();
                return this;
            }

            /// <summary>
            /// Each version is a single value, so this setter and the next replace the stored
            /// version rather than appending.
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

            public Scripts Build()
            {
                return new Scripts(this);
            }
        }
    }
}
