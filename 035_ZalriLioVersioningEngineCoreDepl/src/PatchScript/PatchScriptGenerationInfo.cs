/*
 * Gathers everything one patch script generation needs. T is the preamble info type, and the shown
 * writers use PatchScriptPreambleInfo. The nested Builder's setters overwrite their field, and
 * Build copies the current values into a new instance. Unset fields keep their defaults: null for
 * references, default(T) for the preamble, and false for IntegrateWithSqlMonitor. Nothing is
 * validated, so a consumer such as PatchChangeScriptWriter, which reads InternalSchemaSetupInfo
 * and ChangeScripts directly, throws a NullReferenceException if either was never set.
 */
using ZalriLio.Versioning.Engine.Api.DatabaseInteraction;
using ZalriLio.Versioning.Engine.Api.VersioningProject;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.Logging;

namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.PatchScript
{
    public sealed class PatchScriptGenerationInfo<T>
    {
        /// <summary>
        /// Only internal, so code outside this assembly can set the preamble through the builder
        /// but cannot read it back.
        /// </summary>
        internal T ScriptPreambleInfo { get; }
        public InternalSchemaSetupInfo InternalSchemaSetupInfo { get; }
        public PatchChangeScripts ChangeScripts { get; }
        public DatabaseProjectSettings Settings { get; }
        public ScriptMessages ScriptMessages { get; }
        public bool IntegrateWithSqlMonitor { get; }

        private PatchScriptGenerationInfo(Builder builder)
        {
            ScriptPreambleInfo = builder.ScriptPreambleInfo;
            InternalSchemaSetupInfo = builder.InternalSchemaSetupInfo;
            ChangeScripts = builder.ChangeScripts;
            Settings = builder.Settings;
            ScriptMessages = builder.ScriptMessages;
            IntegrateWithSqlMonitor = builder.IntegrateWithSqlMonitor;
        }

        public static Builder CreateBuilder()
        {
            return new Builder();
        }

        public sealed class Builder
        {
            internal T ScriptPreambleInfo { get; private set; }
            internal InternalSchemaSetupInfo InternalSchemaSetupInfo { get; private set; }
            internal PatchChangeScripts ChangeScripts { get; private set; }
            internal DatabaseProjectSettings Settings { get; private set; }
            internal ScriptMessages ScriptMessages { get; private set; }
            internal bool IntegrateWithSqlMonitor { get; private set; }

            public Builder SetScriptPreambleInfo(T scriptPreambleInfo)
            {
                ScriptPreambleInfo = scriptPreambleInfo;
                return this;
            }

            public Builder SetInternalSchemaSetupInfo(InternalSchemaSetupInfo internalSchemaSetupInfo)
            {
                InternalSchemaSetupInfo = internalSchemaSetupInfo;
                return this;
            }

            public Builder SetPatchChangeScripts(PatchChangeScripts patchChangeScripts)
            {
                ChangeScripts = patchChangeScripts;
                return this;
            }

            public Builder SetSettings(DatabaseProjectSettings settings)
            {
                Settings = settings;
                return this;
            }

            public Builder SetScriptMessages(ScriptMessages scriptMessages)
            {
                ScriptMessages = scriptMessages;
                return this;
            }

            public Builder SetIntegrateWithSqlMonitor(bool integrateWithSqlMonitor)
            {
                IntegrateWithSqlMonitor = integrateWithSqlMonitor;
                return this;
            }

            /// <summary>
            /// Values are copied here, so setter calls made after Build do not change an instance
            /// already built. The objects they point to are still shared.
            /// </summary>
            public PatchScriptGenerationInfo<T> Build()
            {
                return new PatchScriptGenerationInfo<T>(this);
            }
        }
    }
}
