/*
 * Turns the counts in a patch's change scripts into a pair of log messages: one shown before
 * deployment (Pending) and one after it (Success). Items to mark as deployed and items to deploy
 * are summed separately, each sum counting both migrations and programmable objects. The text is
 * then chosen by which of the two sums is non-zero.
 */
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.PatchScript;

namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.Logging
{
    internal sealed class ScriptMessageGenerator : IScriptMessageGenerator
    {
        public ScriptMessages GetOutputMessages(PatchChangeScripts changeScripts)
        {
            // Programmable objects are counted as migrations in the messages, so 2 migrations plus
            // 1 object to mark gives 3.
            var countOfMigrationsToMarkAsDeployed = changeScripts.MigrationsToMarkAsDeployed.Count + changeScripts.ProgrammableObjectsToMarkAsDeployed.Count;
            var countOfMigrationsToDeploy = changeScripts.MigrationsToDeploy.Count + changeScripts.ProgrammableObjectsToDeploy.Count;

            ScriptMessages scriptMessages;

            // With 3 to baseline and 2 to deploy, Pending reads "3 migration(s) in baseline, 2
            // migration(s) pending deployment".
            if (countOfMigrationsToMarkAsDeployed > 0 && countOfMigrationsToDeploy > 0)
            {
                scriptMessages = new ScriptMessages(
                    $"{countOfMigrationsToMarkAsDeployed} migration(s) in baseline, {countOfMigrationsToDeploy} migration(s) pending deployment",
                    $"{countOfMigrationsToMarkAsDeployed} migration(s) baselined, {countOfMigrationsToDeploy} migration(s) deployed successfully");
            }
            else if (countOfMigrationsToMarkAsDeployed > 0)
            {
                scriptMessages = new ScriptMessages(
                    $"{countOfMigrationsToMarkAsDeployed} migration(s) in baseline, No migrations pending deployment",
                    $"{countOfMigrationsToMarkAsDeployed} migration(s) baselined");
            }
            else if (countOfMigrationsToDeploy > 0)
            {
                scriptMessages = new ScriptMessages(
                    $"{countOfMigrationsToDeploy} migration(s) pending deployment",
                    $"{countOfMigrationsToDeploy} migration(s) deployed successfully");
            }
            else
            {
                // When there is nothing to baseline or deploy, Success is null, so callers must
                // cope with a missing success message.
                scriptMessages = new ScriptMessages("No migrations pending deployment", null);
            }

            return scriptMessages;
        }
    }
}
