/*
 * Renders the drift-correction body of a resync script. It looks up the DriftCorrectionPath
 * template in the given group, sets its contents attribute to the correction SQL, and returns the
 * rendered text.
 */
using Antlr4.StringTemplate;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.ScriptTemplate;

namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.DriftCorrection
{
    internal sealed class DriftCorrectionRenderer : IDriftCorrectionRenderer
    {
        private const string DriftCorrectionPath = "DriftCorrection";
        private const string ContentsAttribute = "contents";
        private readonly ITemplateLibrary _templateLibrary;

        public DriftCorrectionRenderer(ITemplateLibrary templateLibrary)
        {
            _templateLibrary = templateLibrary;
        }

        public string Render(TemplateGroup templateGroup, string scriptContents)
        {
            // The SQL dialect comes only from the templateGroup argument. ResyncScriptWriter
            // passes whichever group ResyncScriptGenerator loaded.
            return _templateLibrary.GetTemplate(templateGroup, DriftCorrectionPath)
                .Add(ContentsAttribute, scriptContents)
                .Render();
        }
    }
}
