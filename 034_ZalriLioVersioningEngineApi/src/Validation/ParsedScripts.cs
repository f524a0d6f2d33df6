/*
 * Holds the result of parsing a project's scripts: pre- and post-deployment scripts, deploy-once
 * and deploy-changes migrations, and the baseline and last migration versions. It is built only
 * through the nested Builder, which CreateBuilder returns. The Set methods append to lists or
 * assign versions, and each returns the builder so calls can be chained. Build then hands the
 * builder to the private constructor, which copies its references.
 */
using System.Collections.Generic;
using ZalriLio.Versioning.Engine.Api.VersioningProject;

namespace ZalriLio.Versioning.Engine.Api.Validation
{
    public sealed class ParsedScripts
    {
        public IReadOnlyCollection<PreScript> PreScripts { get; }

        public IReadOnlyCollection<PostScript> PostScripts { get; }

        public IReadOnlyCollection<ParsedMigration<DeployOnceMigration>> DeployOnceMigrations { get; }

        public IReadOnlyCollection<ParsedMigration<DeployChangesMigration>> DeployChangesMigrations { get; }

        public IMigrationVersion BaselineVersion { get; }

        public IMigrationVersion LastMigrationVersion { get; }

        /// <summary>
        /// Takes the builder's list objects themselves, not copies. A Set method called after Build
        /// therefore also changes the collections of the ParsedScripts already built.
        /// </summary>
        private ParsedScripts(Builder builder)
        {
            PreScripts = builder.PreScripts;
            PostScripts = builder.PostScripts;
            DeployOnceMigrations = builder.DeployOnceMigrations;
            DeployChangesMigrations = builder.DeployChangesMigrations;
            BaselineVersion = builder.BaselineVersion;
            LastMigrationVersion = builder.LastMigrationVersion;
        }

        public static Builder CreateBuilder()
        {
            return new Builder();
        }

        public sealed class Builder
        {
            /// <summary>
            /// These lists are shared with every ParsedScripts built from this builder, because the
            /// getters below return them directly.
            /// </summary>
            private readonly List<PreScript> _preScripts = new List<PreScript>();
            private readonly List<PostScript> _postScripts = new List<PostScript>();
            private readonly List<ParsedMigration<DeployOnceMigration>> _deployOnceMigrations = new List<ParsedMigration<DeployOnceMigration>>();
            private readonly List<ParsedMigration<DeployChangesMigration>> _deployChangesMigrations = new List<ParsedMigration<DeployChangesMigration>>();

            internal IReadOnlyCollection<PreScript> PreScripts { get { return _preScripts; } }
            
            internal IReadOnlyCollection<PostScript> PostScripts { get { return _postScripts; } }
            
            internal IReadOnlyCollection<ParsedMigration<DeployOnceMigration>> DeployOnceMigrations { get { return _deployOnceMigrations; } }
            
            internal IReadOnlyCollection<ParsedMigration<DeployChangesMigration>> DeployChangesMigrations { get { return _deployChangesMigrations; } }

            /// <summary>
            /// Both stay null unless the matching Set method is called, so readers of
            /// BaselineVersion and LastMigrationVersion must allow for null.
            /// </summary>
            internal IMigrationVersion BaselineVersion { get; private set; }

            internal IMigrationVersion LastMigrationVersion { get; private set; }

            /// <summary>
            /// Despite the Set prefix, this appends rather than replaces; calling it twice with the
            /// same script adds that script twice.
            /// </summary>
            public Builder SetPreScript(PreScript preDeploymentScriptInfo)
            {
                _preScripts.Add(preDeploymentScriptInfo);
                return this;
            }

            public Builder SetPreScripts(IEnumerable<PreScript> preDeploymentScriptInfo)
            {
                // Appends every item of the sequence in order; a null sequence makes List.AddRange
                // throw ArgumentNullException.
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

            public Builder SetDeployOnceMigration(ParsedMigration<DeployOnceMigration> deployOnceMigration)
            {
                _deployOnceMigrations.Add(deployOnceMigration);
                return this;
            }

            public Builder SetDeployOnceMigrations(IEnumerable<ParsedMigration<DeployOnceMigration>> deployOnceMigrations)
            {
                _deployOnceMigrations.AddRange(deployOnceMigrations);
                return this;
            }

            public Builder SetDeployChangesMigration(ParsedMigration<DeployChangesMigration> deployChangesMigration)
            {
                _deployChangesMigrations.Add(deployChangesMigration);
                return this;
            }

            public Builder SetDeployChangesMigrations(IEnumerable<ParsedMigration<DeployChangesMigration>> deployChangesMigrations)
            {
                _deployChangesMigrations.AddRange(deployChangesMigrations);
                return this;
            }

            /// <summary>
            /// Assigns rather than appends, so a later call overwrites an earlier version.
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
            /// Can be called more than once, and every result shares the same lists. Example:
            /// Build, then SetPostScript(s), then Build again gives two objects that both list s.
            /// </summary>
            public ParsedScripts Build()
            {
                return new ParsedScripts(this);
            }
        }
    }
}
