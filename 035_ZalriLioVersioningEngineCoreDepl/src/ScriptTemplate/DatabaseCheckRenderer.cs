/*
 * Renders the "DatabaseCheck" template from whichever template group the caller passes, adding no
 * attributes, so the SQL it returns depends only on that group; the injected template library is
 * kept and used on every call.
 */
using System.Diagnostics.CodeAnalysis;
using Antlr4.StringTemplate;

namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.ScriptTemplate
{
    [SuppressMessage("ReSharper", "ClassNeverInstantiated.Global", Justification = "Instantiated implicitly by Autofac.")]
    internal sealed class DatabaseCheckRenderer : IDatabaseCheckRenderer
    {
        private readonly ITemplateLibrary _templateLibrary;

        public DatabaseCheckRenderer(ITemplateLibrary templateLibrary)
        {
            _templateLibrary = templateLibrary;
        }

        public string RenderDatabaseCheck(TemplateGroup templateGroup)
        {
            return _templateLibrary.GetTemplate(templateGroup, "DatabaseCheck").Render();
        }
    }
}
