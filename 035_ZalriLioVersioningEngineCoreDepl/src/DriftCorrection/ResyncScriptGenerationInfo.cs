/*
 * Carries every input ResyncScriptWriter needs to produce one resync script. Callers get a Builder
 * from CreateBuilder, call its setters in any order, then call Build. The private constructor is
 * the only way to create an instance, and it copies each builder value once. Values that were
 * never set stay at their defaults: null, or false for IntegrateWithSqlMonitor. Only
 * IntegrateWithSqlMonitor can be read from outside the assembly.
 */
using System.Collections.Generic;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.PatchScript;
using ZalriLio.Versioning.Engine.Api.VersioningProject;

namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.DriftCorrection
{
    public sealed class ResyncScriptGenerationInfo
    {
        internal PatchScriptPreambleInfo ScriptPreambleInfo { get; }
        internal IReadOnlyCollection<PreScript> PreScripts { get; }
        internal IReadOnlyCollection<PostScript> PostScripts { get; }
        internal string ResyncScriptContents { get; }
        internal string PreserveScriptContents { get; }

        /// <summary>
        /// These two versions are not used directly in the script body. ResyncScriptWriter puts
        /// them into a PatchChangeScripts so the shared preamble generator can be used.
        /// </summary>
        internal IMigrationVersion BaselineVersion { get; }
        internal IMigrationVersion LastMigrationVersion { get; }

        /// <summary>
        /// Settings go only to the preamble generator.
        /// </summary>
        internal DatabaseProjectSettings Settings { get; }
        /// <summary>
        /// IntegrateWithSqlMonitor is public, unlike the other properties. ResyncScriptWriter
        /// passes it to the footer generator as the footer's only input besides the template group.
        /// </summary>
        public bool IntegrateWithSqlMonitor { get; }

        /// <summary>
        /// PreScripts and PostScripts receive the builder's List instances, not copies. Any script
        /// added through the same builder after Build therefore also appears in an instance that
        /// was already built.
        /// </summary>
        private ResyncScriptGenerationInfo(Builder builder)
        {
            ScriptPreambleInfo = builder.ScriptPreambleInfo;
            PreScripts = builder.PreScripts;
            PostScripts = builder.PostScripts;
            ResyncScriptContents = builder.ResyncScriptContents;
            PreserveScriptContents = builder.PreserveScriptContents;
            BaselineVersion = builder.BaselineVersion;
            LastMigrationVersion = builder.LastMigrationVersion;
            Settings = builder.Settings;
            IntegrateWithSqlMonitor = builder.IntegrateWithSqlMonitor;
        }

        public static Builder CreateBuilder()
        {
            return new Builder();
        }

        /// <summary>
        /// A fluent builder. Every setter returns this same Builder, so calls can be chained.
        /// </summary>
        public sealed class Builder
        {
            /// <summary>
            /// The list fields start out empty and only grow. The script setters append rather than
            /// replace. For example, SetPreScript(a) followed by SetPreScripts(new[] { b, c })
            /// gives a, b, c in that order, and that is the order the combiners receive.
            /// </summary>
            private readonly List<PreScript> _preScripts = new List<PreScript>();
            private readonly List<PostScript> _postScripts = new List<PostScript>();

            internal PatchScriptPreambleInfo ScriptPreambleInfo { get; private set; }
            /// <summary>
            /// These properties expose the live lists as read-only views. They are also what the
            /// built info object keeps.
            /// </summary>
            internal IReadOnlyCollection<PreScript> PreScripts => _preScripts;
            internal IReadOnlyCollection<PostScript> PostScripts => _postScripts;
            internal string ResyncScriptContents { get; private set; }
            internal string PreserveScriptContents { get; private set; }
            internal IMigrationVersion BaselineVersion { get; private set; }
            internal IMigrationVersion LastMigrationVersion { get; private set; }
            internal DatabaseProjectSettings Settings { get; private set; }
            public bool IntegrateWithSqlMonitor { get; private set; }

            /// <summary>
            /// The single-value setters overwrite the previous value, so the last call wins.
            /// </summary>
            public Builder SetScriptPreambleInfo(PatchScriptPreambleInfo scriptPreambleInfo)
            {
                ScriptPreambleInfo = scriptPreambleInfo;
                return this;
            }

            public Builder SetPreScript(PreScript preDeploymentScriptInfo)
            {
                _preScripts.Add(preDeploymentScriptInfo);
                return this;
            }

            /// <summary>
            /// List.AddRange throws ArgumentNullException when the sequence is null. A null element
            /// inside the sequence is added as it is.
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

            /// <summary>
            /// Same append-in-call-order behaviour as SetPreScripts, applied to the post-scripts.
            /// </summary>
            public Builder SetPostScripts(IEnumerable<PostScript> postDeploymentScriptInfo)
            {
                _postScripts.AddRange(postDeploymentScriptInfo);
                return this;
            }

            public Builder SetResyncScriptContents(string resyncScriptContents)
            {
                ResyncScriptContents = resyncScriptContents;
                return this;
            }

            public Builder SetPreserveScriptContents(string preserveScriptContents)
            {
                PreserveScriptContents = preserveScriptContents;
                return this;
            }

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

            public Builder SetSettings(DatabaseProjectSettings settings)
            {
                Settings = settings;
                return this;
            }

            public Builder SetIntegrateWithSqlMonitor(bool integrateWithSqlMonitor)
            {
                IntegrateWithSqlMonitor = integrateWithSqlMonitor;
                return this;
            }

            /// <summary>
            /// Build can be called more than once on one builder. Each result shares the builder's
            /// two lists.
            /// </summary>
            public ResyncScriptGenerationInfo Build()
            {
                return new ResyncScriptGenerationInfo(this);
            }
        }
    }
}
