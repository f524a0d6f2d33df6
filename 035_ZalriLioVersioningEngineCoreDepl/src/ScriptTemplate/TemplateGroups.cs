/*
 * Lists the template group files, each a .stg file, used for each kind of deployment script. Most
 * kinds have an Azure counterpart whose file name adds _Azure.
 */
namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.ScriptTemplate
{
    /// <summary>  
    /// Template groups which hold templates for script generation
    /// </summary>
    public static class TemplateGroups
    {
        /// <summary>
        /// The drift correction pair follows the naming rule, with the plain file and its _Azure
        /// variant.
        /// </summary>
        internal const string DriftCorrectionScript = "DriftCorrection.stg";
        internal const string DriftCorrectionScriptAzure= "DriftCorrection_Azure.stg";

        internal const string InternalScript = "InternalScript.stg";
        internal const string InternalScriptAzure= "InternalScript_Azure.stg";

        internal const string PackageScript = "PackageScript.stg";
        /// <summary>
        /// Only the two patch script groups are public, so they are the only names reachable
        /// outside this assembly.
        /// </summary>
        public const string PatchScript = "PatchScript.stg";
        public const string PatchScriptAzure = "PatchScript_Azure.stg";
        internal const string PackageScriptAzure = "PackageScript_Azure.stg";
        internal const string ReusableFragments = "ReusableFragments.stg";
        internal const string ReusableFragmentsAzure = "ReusableFragments_Azure.stg";
        internal const string ShadowDeploymentScript = "ShadowDeploymentScript.stg";
        internal const string ShadowDeploymentScriptAzure = "ShadowDeploymentScript_Azure.stg";
    }
}
