/*
 * Bundles everything the mark-as-deployed script writer needs: preamble info, internal schema
 * setup info, the change scripts and the project settings. Values are staged through a fluent
 * builder whose setters each overwrite the previous value, and Build copies them into a read-only
 * instance. No setter is enforced, so anything left unset is null in the result. The writer
 * dereferences ChangeScripts and InternalSchemaSetupInfo, so leaving either unset makes writing
 * throw.
 */
using ZalriLio.Versioning.Engine.Api.DatabaseInteraction;
using ZalriLio.Versioning.Engine.Api.VersioningProject;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.InternalScripts;

namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.MarkAsDeployed
{
    public sealed class MarkAsDeployedScriptGenerationInfo
    {
        internal InternalScriptPreambleInfo ScriptPreambleInfo { get; }
        internal InternalSchemaSetupInfo InternalSchemaSetupInfo { get; }
        internal MarkAsDeployedChangeScripts ChangeScripts { get; }
        internal DatabaseProjectSettings Settings { get; }

        private MarkAsDeployedScriptGenerationInfo(Builder builder)
        {
            ScriptPreambleInfo = builder.ScriptPreambleInfo;
            InternalSchemaSetupInfo = builder.InternalSchemaSetupInfo;
            ChangeScripts = builder.ChangeScripts;
            Settings = builder.Settings;
        }

        public static Builder CreateBuilder() => new Builder();

        public sealed class Builder
        {
            /// <summary>
            /// The getters are internal so the private constructor can read the staged values,
            /// while outside code can only supply them through the Set methods.
            /// </summary>
            internal InternalScriptPreambleInfo ScriptPreambleInfo { get; private set; }
            internal InternalSchemaSetupInfo InternalSchemaSetupInfo { get; private set; }
            internal MarkAsDeployedChangeScripts ChangeScripts { get; private set; }
            internal DatabaseProjectSettings Settings { get; private set; }

            public Builder SetScriptPreambleInfo(InternalScriptPreambleInfo scriptPreambleInfo)
            {
                ScriptPreambleInfo = scriptPreambleInfo;
                return this;
            }

            public Builder SetInternalSchemaSetupInfo(InternalSchemaSetupInfo internalSchemaSetupInfo)
            {
                InternalSchemaSetupInfo = internalSchemaSetupInfo;
                return this;
            }

            /// <summary>
            /// Only the reference is stored, so the change scripts' collections are shared with the
            /// caller's object, not copied.
            /// </summary>
            public Builder SetChangeScripts(MarkAsDeployedChangeScripts changeScripts)
            {
                ChangeScripts = changeScripts;
                return this;
            }

            public Builder SetSettings(DatabaseProjectSettings settings)
            {
                Settings = settings;
                return this;
            }

            public MarkAsDeployedScriptGenerationInfo Build() => new MarkAsDeployedScriptGenerationInfo(this);
        }
    }
}
