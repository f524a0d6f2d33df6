/*
 * Declares how database-creation SQL text is produced from a template group alone.
 */
using Antlr4.StringTemplate;

namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.InternalSchema
{
    internal interface IDatabaseCreationGenerator
    {
        string GenerateDatabaseCreation(TemplateGroup templateGroup);
    }
}
