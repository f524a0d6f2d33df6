/*
 * Immutable bundle of everything one package script generation needs: preamble details, internal
 * schema info, parsed scripts, project settings and the SQL Monitor flag. All values are set once
 * in the constructor and only read afterwards.
 */
using ZalriLio.Versioning.Engine.Api.DatabaseInteraction;
using ZalriLio.Versioning.Engine.Api.Validation;
using ZalriLio.Versioning.Engine.Api.VersioningProject;

namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.PackageScript
{
    /// <summary>
    /// Details of a requested package script.
    /// </summary>
    public sealed class PackageScriptGenerationInfo
    {
        internal PackageScriptPreambleInfo ScriptPreambleInfo { get; }
        internal InternalSchemaInfo InternalSchemaInfo { get; }
        internal ParsedScripts ParsedScripts { get; }
        internal DatabaseProjectSettings Settings { get; }
        /// <summary>
        /// Only the footer generator reads this flag.
        /// </summary>
        public bool IntegrateWithSqlMonitor { get; }

        /// <summary>
        /// Arguments are stored as given, with no null checks, so a null here only fails later when
        /// a generator reads it.
        /// </summary>
        public PackageScriptGenerationInfo(PackageScriptPreambleInfo scriptPreambleInfo,
            InternalSchemaInfo internalSchemaInfo, ParsedScripts parsedScripts, DatabaseProjectSettings settings, bool integrateWithSqlMonitor)
        {
            ParsedScripts = parsedScripts;
            InternalSchemaInfo = internalSchemaInfo;
            ScriptPreambleInfo = scriptPreambleInfo;
            Settings = settings;
            IntegrateWithSqlMonitor = integrateWithSqlMonitor;
        }
    }
}
