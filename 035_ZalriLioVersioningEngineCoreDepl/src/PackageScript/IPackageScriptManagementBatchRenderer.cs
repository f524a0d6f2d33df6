/*
 * Declares rendering of a package script's management batches into SQL text from the package
 * generation info.
 */
using Antlr4.StringTemplate;

namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.PackageScript
{
    internal interface IPackageScriptManagementBatchRenderer
    {
        string RenderManagementBatches(TemplateGroup templateGroup, PackageScriptGenerationInfo packageScriptGenerationInfo);
    }
}
