/*
 * Combines pre-deployment scripts into a single SQL string for the start of a deployment script.
 * For each script it logs the name, reads the whole stream, and builds padded begin and end
 * comments that quote the display name. The resulting models go, in input order, into the
 * "scripts" attribute of the "PreScripts" template from the caller's group, and the rendered text
 * is returned.
 */
using ZalriLio.Versioning.Engine.Api;
using ZalriLio.Versioning.Engine.Api.VersioningProject;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using Antlr4.StringTemplate;

namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.ScriptTemplate
{
    [SuppressMessage("ReSharper", "ClassNeverInstantiated.Global", Justification = "Instantiated implicitly by Autofac.")]
    internal sealed class PreScriptCombiner : IPreScriptCombiner
    {
        private const string ScriptsAttribute = "scripts";
        
        private readonly ITemplateLibrary _templateLibrary;
        private readonly IScriptCommentGenerator _scriptCommentGenerator;
        private readonly ILogger _logger;

        public PreScriptCombiner(
            ITemplateLibrary templateLibrary,
            IScriptCommentGenerator scriptCommentGenerator,
            ILogger logger)
        {
            _templateLibrary = templateLibrary;
            _scriptCommentGenerator = scriptCommentGenerator;
            _logger = logger;
        }

        public string CombinePreScripts(TemplateGroup templateGroup, IEnumerable<PreScript> preScripts)
        {
            // The list is materialised before the template is fetched, so all pre-deployment
            // scripts are read up front and a failing stream stops the call before any rendering.
            var descriptors = preScripts.Select(CreateModel).ToList();

            return _templateLibrary.GetTemplate(templateGroup, "PreScripts").Add(ScriptsAttribute, descriptors).Render();
        }

        private PreDeploymentScriptInfo CreateModel(PreScript script)
        {
            var scriptName = script.DisplayName;

            _logger.Detailed($"Adding Pre-Deployment Script '{scriptName}'...");

            // The stream comes from a fresh StreamSupplier call and is disposed, along with its
            // reader, once ReadToEnd has returned.
            using (var stream = script.StreamSupplier())
            {
                using (var reader = new StreamReader(stream))
                {
                    var beginComment = PadComment($" BEGIN PRE-DEPLOYMENT SCRIPT: \"{scriptName}\" ");
                    var contents = reader.ReadToEnd();
                    // The end marker mirrors the begin marker, so each script's contents sit
                    // between two comments carrying the same quoted name.
                    var endComment = PadComment($" END PRE-DEPLOYMENT SCRIPT: \"{scriptName}\" ");

                    return new PreDeploymentScriptInfo(scriptName, beginComment, contents, endComment);
                }
            }
        }

        private string PadComment(string comment)
        {
            return _scriptCommentGenerator.PadSingleLineSqlComment(comment);
        }

        /// <summary>
        /// Immutable data passed to the template, holding the name, both markers and the raw script
        /// text.
        /// </summary>
        private sealed class PreDeploymentScriptInfo
        {
            public string DisplayName { get; }
            public string BeginComment { get; }
            public string Content { get; }
            public string EndComment { get; }

            public PreDeploymentScriptInfo(string displayName, string beginComment, string content, string endComment)
            {
                DisplayName = displayName;
                BeginComment = beginComment;
                Content = content;
                EndComment = endComment;
            }
        }
    }
}
