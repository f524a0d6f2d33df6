/*
 * Contract for assembling the info objects that drive each kind of deployment script generation.
 * Shadow scripts carry internal-script preambles, while patch scripts carry patch-script
 * preambles. These two preamble types match the two preamble factory bindings in the container
 * module. Each script kind has a plain variant and a WithBaseline variant with the same
 * parameters. Only the patch and resync variants take the SQL Monitor integration flag. Revert and
 * resync take script text as strings. Mark-as-deployed takes change scripts in place of the
 * general Scripts set. Every method takes the connection strategy, the project folder path and the
 * project settings. These inputs supply the target and the deploy path recorded in preambles.
 */
using ZalriLio.Versioning.Core.Connections.ConnectionStrategies;
using ZalriLio.Versioning.Engine.Api.VersioningProject;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.InternalScripts;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.PatchScript;
using ZalriLio.Versioning.Core.VersioningProjectMigrations.ScriptGenerationStrategy;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.DriftCorrection;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.MarkAsDeployed;

namespace ZalriLio.Versioning.Core.VersioningProjectMigrations
{
    public interface IScriptGenerationInfoFactory
    {
        PatchScriptGenerationInfo<InternalScriptPreambleInfo> GetShadowDeploymentScriptGenerationInfo(
            IDatabaseConnectionStrategy connectionStrategy,
            Scripts scripts,
            string projectFolderPath,
            DatabaseProjectSettings settings
            );

        /// <summary>
        /// Same inputs as the plain shadow variant; only the baseline handling differs.
        /// </summary>
        PatchScriptGenerationInfo<InternalScriptPreambleInfo> GetShadowDeploymentScriptWithBaselineGenerationInfo(
            IDatabaseConnectionStrategy connectionStrategy,
            Scripts scripts,
            string projectFolderPath,
            DatabaseProjectSettings settings
            );

        /// <summary>
        /// Produces patch-script info; the boolean controls SQL Monitor integration in the
        /// generated script.
        /// </summary>
        PatchScriptGenerationInfo<PatchScriptPreambleInfo> GetPatchScriptGenerationInfo(
            IDatabaseConnectionStrategy connectionStrategy,
            Scripts scripts,
            string projectFolderPath,
            DatabaseProjectSettings settings,
            bool integrateWithSqlMonitor );

        PatchScriptGenerationInfo<PatchScriptPreambleInfo> GetPatchScriptWithBaselineGenerationInfo(
            IDatabaseConnectionStrategy connectionStrategy,
            Scripts scripts,
            string projectFolderPath,
            DatabaseProjectSettings settings,
            bool integrateWithSqlMonitor );

        /// <summary>
        /// The revert SQL is passed in as finished text instead of being generated here.
        /// </summary>
        RevertScriptGenerationInfo GetRevertScriptGenerationInfo(
            IDatabaseConnectionStrategy connectionStrategy,
            Scripts scripts,
            string revertSql,
            string projectFolderPath,
            DatabaseProjectSettings settings
            );
        
        /// <summary>
        /// Takes two separate script texts, the resync script and the preserve script, in that
        /// order.
        /// </summary>
        ResyncScriptGenerationInfo GetResyncScriptGenerationInfo(
            IDatabaseConnectionStrategy connectionStrategy,
            Scripts scripts,
            string resyncScriptContents,
            string preserveScriptContents,
            string projectFolderPath,
            DatabaseProjectSettings settings,
            bool integrateWithSqlMonitor
        );

        /// <summary>
        /// Works from an explicit set of change scripts to mark, not the project's full Scripts
        /// set.
        /// </summary>
        MarkAsDeployedScriptGenerationInfo GetMarkAsDeployedScriptGenerationInfo(
            IDatabaseConnectionStrategy connectionStrategy,
            MarkAsDeployedChangeScripts changeScripts,
            string projectFolderPath,
            DatabaseProjectSettings settings
       );
    }
}
