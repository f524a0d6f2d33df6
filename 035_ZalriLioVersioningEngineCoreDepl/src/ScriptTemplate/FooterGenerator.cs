/*
 * Renders the "Footer" template of the caller's template group with a single boolean attribute and
 * returns the resulting text, so the footer can differ depending on whether the script integrates
 * with SQL Monitor.
 */
using Antlr4.StringTemplate;
using System.Diagnostics.CodeAnalysis;

namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.ScriptTemplate
{
    [SuppressMessage("ReSharper", "ClassNeverInstantiated.Global", Justification = "Instantiated implicitly by Autofac.")]
    internal sealed class FooterGenerator : IFooterGenerator
    {
        /// <summary>
        /// This attribute name must match the name the Footer template reads, or the flag never
        /// reaches the rendered footer.
        /// </summary>
        private const string IntegrateWithSqlMonitor = "integrateWithSqlMonitor";
        
        private readonly ITemplateLibrary _templateLibrary;

        public FooterGenerator(ITemplateLibrary templateLibrary)
        {
            _templateLibrary = templateLibrary;
        }

        public string GenerateFooter(TemplateGroup templateGroup, bool integrateWithSqlMonitor)
        {
            return _templateLibrary.GetTemplate(templateGroup, "Footer")
                .Add(IntegrateWithSqlMonitor, integrateWithSqlMonitor)
                .Render();
        }
    }
}
