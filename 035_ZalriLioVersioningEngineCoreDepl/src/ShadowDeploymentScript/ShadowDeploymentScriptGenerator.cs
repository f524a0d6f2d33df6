/*
 * Chooses the template group for a shadow deployment script and delegates the writing to the
 * shared script writer. The on-premise and Azure entry points differ only in the group file they
 * load, ShadowDeploymentScript.stg or ShadowDeploymentScript_Azure.stg. The section order and
 * content logic therefore come from the same writer for both targets.
 */
using Antlr4.StringTemplate;
using ZalriLio.Versioning.Engine.Api.DatabaseInteraction;
using ZalriLio.Versioning.Engine.Api.VersioningProject;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.PatchScript;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.ScriptTemplate;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.InternalScripts;

namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.ShadowDeploymentScript
{
    [SuppressMessage("ReSharper", "ClassNeverInstantiated.Global", Justification = "Instantiated implicitly by Autofac.")]
    internal sealed class ShadowDeploymentScriptGenerator : IShadowDeploymentScriptGenerator
    {
        private readonly ITemplateLibrary _templateLibrary;
        private readonly IShadowDeploymentScriptWriter _shadowDeploymentScriptWriter;

        public ShadowDeploymentScriptGenerator(ITemplateLibrary templateLibrary, IShadowDeploymentScriptWriter shadowDeploymentScriptWriter)
        {
            _templateLibrary = templateLibrary;
            _shadowDeploymentScriptWriter = shadowDeploymentScriptWriter;
        }

        /// <summary>Generates an on-premise shadow deployment script.</summary>
        public void GenerateScript(
            TextWriter textWriter,
            PatchScriptGenerationInfo<InternalScriptPreambleInfo> scriptGenerationInfo)
        {
            // The group is requested on every call, and that one group is then used for every
            // section the writer renders.
            var templateGroup = _templateLibrary.GetTemplateGroup("ShadowDeploymentScript.stg");

            _shadowDeploymentScriptWriter.WriteScript(textWriter, templateGroup, scriptGenerationInfo);
        }

        /// <summary>Generates an Azure Cloud shadow deployment script.</summary>
        public void GenerateScriptForAzure(
            TextWriter textWriter,
            PatchScriptGenerationInfo<InternalScriptPreambleInfo> scriptGenerationInfo)
        {
            // Any Azure-specific SQL has to live in this group file, since the writer and its
            // collaborators receive only the group and the generation info.
            var templateGroup = _templateLibrary.GetTemplateGroup("ShadowDeploymentScript_Azure.stg");

            _shadowDeploymentScriptWriter.WriteScript(textWriter, templateGroup, scriptGenerationInfo);
        }
    }
}
