/*
 * Contract for generating documentation for a database, under a project name, into an output
 * location.
 */
using ZalriLio.DLMAutomation.Compare.SchemaValidation;

namespace ZalriLio.DLMAutomation.Compare.Documentation
{
    public interface IDocumentationGenerator
    {
        void GenerateDocumentation (IDatabase database, string projectName, string outputLocation);
    }
}
