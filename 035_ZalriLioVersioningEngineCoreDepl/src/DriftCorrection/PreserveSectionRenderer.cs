/*
 * Renders the preserve section that closes a resync script. It looks up the PreserveSectionPath
 * template in the given group, sets its preserveSql attribute, and returns the rendered text.
 */
using Antlr4.StringTemplate;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.ScriptTemplate;

namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.DriftCorrection
{
    internal sealed class PreserveSectionRenderer : IPreserveSectionRenderer
    {
        private const string PreserveSectionPath = "PreserveSection";
        private const string PreserveSqlAttribute = "preserveSql";
        private readonly ITemplateLibrary _templateLibrary;

        public PreserveSectionRenderer(ITemplateLibrary templateLibrary)
        {
            _templateLibrary = templateLibrary;
        }

        public string Render(TemplateGroup templateGroup, string preserveSql)
        {
            // The preserveSql value passes through unchanged. If the builder never set it, this is
            // null.
            return _templateLibrary.GetTemplate(templateGroup, PreserveSectionPath)
                .Add(PreserveSqlAttribute, preserveSql)
                .Render();
        }
    }
}
