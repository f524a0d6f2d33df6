/*
 * Holds the template names used for package script fragments. They cover a baseline check plus
 * conditional and no-exec batch variants for both migrations and programmable objects.
 */
namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.PackageScript
{
    internal static class PackageScriptPaths
    {
        public const string BaselineCheck = "BaselineCheck";
        public const string ConditionalMigrationBatches = "ConditionalMigrationBatches";
        public const string ConditionalProgrammableObjectBatches = "ConditionalProgrammableObjectBatches";
        /// <summary>
        /// The NoExec pair lines up with WrapInExecuteWithSingleSetNoExec, and the Conditional pair
        /// lines up with WrapInExecuteConditionally.
        /// </summary>
        public const string NoExecMigrationBatches = "NoExecMigrationBatches";
        public const string NoExecProgrammableObjectBatches = "NoExecProgrammableObjectBatches";
    }
}
