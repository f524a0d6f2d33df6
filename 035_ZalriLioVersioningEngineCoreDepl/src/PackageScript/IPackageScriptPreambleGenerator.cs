/*
 * Declares how a package script's preamble text is built from a template group and the package
 * generation info.
 */
using Antlr4.StringTemplate;

namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.PackageScript
{
    internal interface IPackageScriptPreambleGenerator
    {
        string GenerateScriptPreamble(TemplateGroup templateGroup, PackageScriptGenerationInfo packageScriptGenerationInfo);
    }
}
