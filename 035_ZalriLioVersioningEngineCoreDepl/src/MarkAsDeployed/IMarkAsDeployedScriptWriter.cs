/*
 * Declares two writers that stream SQL straight to a TextWriter from a template group and shared
 * generation info. One writes a mark-as-imported script and the other a mark-as-not-deployed
 * script.
 */
using System.IO;
using Antlr4.StringTemplate;

namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.MarkAsDeployed
{
    internal interface IMarkAsDeployedScriptWriter
    {
        void WriteMarkAsImportedScript(TextWriter textWriter, TemplateGroup templateGroup, MarkAsDeployedScriptGenerationInfo scriptGenerationInfo);
        void WriteMarkAsNotDeployedScript(TextWriter textWriter, TemplateGroup templateGroup, MarkAsDeployedScriptGenerationInfo scriptGenerationInfo);
    }
}
