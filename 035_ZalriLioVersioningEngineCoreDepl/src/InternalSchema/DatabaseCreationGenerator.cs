/*
 * Renders the database-creation SQL by looking up the "CreateDatabase" template in the caller's
 * template group. No attributes are set before rendering, so all of the output comes from the
 * template text itself.
 */
using Antlr4.StringTemplate;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.ScriptTemplate;

namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.InternalSchema
{
    internal sealed class DatabaseCreationGenerator : IDatabaseCreationGenerator
    {
        private readonly ITemplateLibrary _templateLibrary;
        #region Constructor(s)

        public DatabaseCreationGenerator(ITemplateLibrary templateLibrary)
        {
            _templateLibrary = templateLibrary;
        }

        #endregion

        public string GenerateDatabaseCreation(TemplateGroup templateGroup)
        {
            return _templateLibrary.GetTemplate(templateGroup, "CreateDatabase").Render();
        }
    }
}
