/*
 * Decorates another message generator so that deployment progress messages come out as TeamCity
 * buildStatus service messages. It counts the scripts to mark as deployed (migrations plus
 * programmable objects) and the scripts to deploy. In the small cases it builds its own pending
 * and success texts naming the single script involved; otherwise it reuses the wrapped generator's
 * pending and success texts. Every text is then wrapped in the service-message syntax with
 * apostrophes escaped.
 */
using System.Linq;
using ZalriLio.Versioning.Engine.Api.VersioningProject;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.PatchScript;

namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.Logging
{
    internal sealed class TeamCityScriptMessageGenerator : IScriptMessageGenerator
    {
        private readonly IScriptMessageGenerator _scriptMessageGenerator;
        #region Constructor(s)

        public TeamCityScriptMessageGenerator(IScriptMessageGenerator scriptMessageGenerator)
        {
            _scriptMessageGenerator = scriptMessageGenerator;
        }

        #endregion

        #region Implementation of IScriptMessageGenerator

        public ScriptMessages GetOutputMessages(PatchChangeScripts changeScripts)
        {
            // Migration-only counts are kept apart from the totals because the helpers use them to
            // decide whether the single script to name is a migration or a programmable object.
            var migrationsToBaselineCount = changeScripts.MigrationsToMarkAsDeployed.Count;
            var totalBaselineScripts = migrationsToBaselineCount + changeScripts.ProgrammableObjectsToMarkAsDeployed.Count;
            var migrationsDeployCount = changeScripts.MigrationsToDeploy.Count;
            var totalDeployScripts = migrationsDeployCount + changeScripts.ProgrammableObjectsToDeploy.Count;

            // Called for every input, but its result is used only by the final fallback.
            var messages = _scriptMessageGenerator.GetOutputMessages(changeScripts);

            // Order matters: each later check assumes the earlier ones failed. The third check
            // therefore means one baseline and two or more deploys, and the fourth means a baseline
            // count other than one.
            if (totalBaselineScripts == 1 && totalDeployScripts == 1)
                return GetMessagesForOneScriptToDeployAndOneScriptToBaseline(changeScripts, migrationsToBaselineCount, migrationsDeployCount);
            if (totalBaselineScripts == 1 && totalDeployScripts == 0)
                return GetMessagesForNoScriptsToDeployAndOneScriptToBaseline(changeScripts, migrationsToBaselineCount);
            // Example: one baseline and three deploys gives "X pending baseline, 3 migration(s)
            // pending deployment"; the count is the total, so it includes programmable objects.
            if (totalBaselineScripts == 1)
                return GetMessagesForMultipleScriptsToDeployAndOneScriptToBaseline(changeScripts, migrationsToBaselineCount, totalDeployScripts);
            // Reached when the baseline total is zero or two or more; e.g. two baselines and one
            // deploy give a message that names only the deployed script.
            if (totalDeployScripts == 1)
                return GetMessagesForOneScriptToDeployAndNoScriptsToBaseline(changeScripts, migrationsDeployCount);

            // All remaining cases, such as nothing to do or several deploys without exactly one
            // baseline, use the wrapped generator's texts.
            return GetTeamCityMessages(messages.Pending, messages.Success);
        }

        /// <summary>
        /// With one baseline and one deploy, each total comes from a single item in one list.
        /// Testing the migration count therefore picks the list that holds it, and First always
        /// finds an item.
        /// </summary>
        private static ScriptMessages GetMessagesForOneScriptToDeployAndOneScriptToBaseline(PatchChangeScripts changeScripts, int migrationsToMarkAsDeployedCount, int migrationsToDeployCount)
        {
            var baselineScript = migrationsToMarkAsDeployedCount > 0 ? changeScripts.MigrationsToMarkAsDeployed.First().DisplayName : changeScripts.ProgrammableObjectsToMarkAsDeployed.First().DisplayName;
            var deployScript = migrationsToDeployCount > 0 ? changeScripts.MigrationsToDeploy.First().DisplayName : changeScripts.ProgrammableObjectsToDeploy.First().DisplayName;

            return GetTeamCityMessages(
                $"\"{baselineScript}\" pending baseline, \"{deployScript}\" pending deployment",
                $"\"{baselineScript}\" baselined, \"{deployScript}\" deployed successfully");
        }

        /// <summary>
        /// Only the baseline total is known to be one here, so the same migration-count test picks
        /// the list holding the single baseline script.
        /// </summary>
        private static ScriptMessages GetMessagesForNoScriptsToDeployAndOneScriptToBaseline(PatchChangeScripts changeScripts, int migrationsToMarkAsDeployedCount)
        {
            var baselineScript = migrationsToMarkAsDeployedCount > 0 ? changeScripts.MigrationsToMarkAsDeployed.First().DisplayName : changeScripts.ProgrammableObjectsToMarkAsDeployed.First().DisplayName;

            return GetTeamCityMessages(
                $"\"{baselineScript}\" pending baseline, No migrations pending deployment",
                $"\"{baselineScript}\" baselined");
        }

        private static ScriptMessages GetMessagesForMultipleScriptsToDeployAndOneScriptToBaseline(PatchChangeScripts changeScripts, int migrationsToMarkAsDeployedCount, int deployCount)
        {
            var baselineScript = migrationsToMarkAsDeployedCount > 0 ? changeScripts.MigrationsToMarkAsDeployed.First().DisplayName : changeScripts.ProgrammableObjectsToMarkAsDeployed.First().DisplayName;

            return GetTeamCityMessages(
                $"\"{baselineScript}\" pending baseline, {deployCount} migration(s) pending deployment",
                $"\"{baselineScript}\" baselined, {deployCount} migration(s) deployed successfully");
        }

        /// <summary>
        /// The deploy total is one, so the migration count is either one or zero and selects the
        /// list holding that script.
        /// </summary>
        private static ScriptMessages GetMessagesForOneScriptToDeployAndNoScriptsToBaseline(PatchChangeScripts changeScripts, int migrationsToDeployCount)
        {
            var deployScript = migrationsToDeployCount > 0 ? changeScripts.MigrationsToDeploy.First().DisplayName : changeScripts.ProgrammableObjectsToDeploy.First().DisplayName;

            return GetTeamCityMessages(
                $"\"{deployScript}\" pending deployment",
                $"\"{deployScript}\" deployed successfully");
        }

        private static ScriptMessages GetTeamCityMessages(string pending, string success)
        {
            return new ScriptMessages(FormatTeamCityOutput(pending), FormatTeamCityOutput(success));
        }

        private static string FormatTeamCityOutput(string message)
        {
            // Null passes through unchanged, so a missing message from the wrapped generator stays
            // missing instead of becoming an empty status line.
            return message == null ? null : $"##teamcity[buildStatus text='{GetBuildSafeString(message)}']";
        }

        private static string GetBuildSafeString(string buildString)
        {
            // Puts a pipe before each apostrophe so it does not end the single-quoted text value,
            // e.g. it's becomes it|'s.
            return buildString.Replace("'", "|'");
        }

        #endregion
    }
}
