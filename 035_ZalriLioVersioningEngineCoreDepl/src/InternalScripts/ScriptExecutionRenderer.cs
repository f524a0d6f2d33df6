/*
 * Wraps arbitrary script text in the "ExecuteScript" template of the given group. The text is set
 * as the template's contents attribute and the result is rendered, so callers get the text inside
 * whatever framing that template defines.
 */
using Antlr4.StringTemplate;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.ScriptTemplate;

namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.InternalScripts
{
    internal sealed class ScriptExecutionRenderer : IScriptExecutionRenderer
    {
        private const string ExecuteScriptPath = "ExecuteScript";
        private const string ContentsAttribute = "contents";

        private readonly ITemplateLibrary _templateLibrary;
        #region Constructor(s)

        public ScriptExecutionRenderer(ITemplateLibrary templateLibrary)
        {
            _templateLibrary = templateLibrary;
        }

        #endregion

        #region Implementation of IScriptExecutionRenderer

        /// <summary>
        /// The script text goes to the template exactly as given; no escaping or splitting happens
        /// in this method.
        /// </summary>
        public string Render(TemplateGroup templateGroup, string scriptContents)
        {
            return _templateLibrary.GetTemplate(templateGroup, ExecuteScriptPath)
                                   .Add(ContentsAttribute, scriptContents)
                                   .Render();
        }

        #endregion
    }
}
