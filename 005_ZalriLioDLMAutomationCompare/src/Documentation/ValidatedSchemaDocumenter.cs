/*
 * Produces schema documentation for a project by building it into a temporary database and
 * documenting that database. Document takes a temporary database and folder and builds the project
 * into the database with warnings disallowed. It then generates HTML documentation into the folder
 * under the requested database name and rewrites the pages to show the given server and database
 * names. Finally it reads the folder back into a SchemaDocumentation.
 */
using ZalriLio.DLMAutomation.Compare.Domain.Projects;
using ZalriLio.DLMAutomation.Compare.Projects;
using ZalriLio.DLMAutomation.Compare.SchemaValidation;
using ZalriLio.DLMAutomation.Shared.Extensions;
using ZalriLio.DLMAutomation.Shared.Logging;
using ZalriLio.DLMAutomation.Shared.OS.Temp;

namespace ZalriLio.DLMAutomation.Compare.Documentation
{
    /// <summary>
    /// Documents a schema source.
    /// Invalid schema sources will cause this method to fail.
    /// </summary>
    internal class ValidatedSchemaDocumenter : IValidatedSchemaDocumenter
    {
        readonly IDocumentationGenerator _documentationGenerator;
        readonly ISqlDocHtmlRewriter _docHtmlRewriter;
        readonly ITemporaryFolderFactory _temporaryFolderFactory;
        readonly ILog _log;
        readonly ISchemaDocumentationFactory _schemaDocumentationFactory;
        readonly ITemporaryDatabaseProvider _temporaryDatabaseProvider;
        readonly IProjectBuilder _projectBuilder;

        public ValidatedSchemaDocumenter(IDocumentationGenerator documentationGenerator, ISqlDocHtmlRewriter docHtmlRewriter,
            ITemporaryFolderFactory temporaryFolderFactory, ILog log, ISchemaDocumentationFactory schemaDocumentationFactory,
            ITemporaryDatabaseProvider temporaryDatabaseProvider, IProjectBuilder projectBuilder)
        {
            _documentationGenerator = documentationGenerator;
            _docHtmlRewriter = docHtmlRewriter;
            _temporaryFolderFactory = temporaryFolderFactory;
            _log = log;
            _schemaDocumentationFactory = schemaDocumentationFactory;
            _temporaryDatabaseProvider = temporaryDatabaseProvider;
            _projectBuilder = projectBuilder;
        }

        public SchemaDocumentation Document(IProject project, string serverName, string databaseName, CreateDatabaseParameters createDatabaseParameters)
        {
            // Both resources are disposed when the using blocks end, after the return value has
            // been built from the folder's files.
            using (var database = _temporaryDatabaseProvider.GetDatabase(project, createDatabaseParameters))
            using (var folder = _temporaryFolderFactory.CreateFolder())
            {
                // Building must come first, since the documentation is generated from the schema
                // in the temporary database.
                _projectBuilder.BuildWithoutWarnings(project, database, createDatabaseParameters);
                _log.Info(string.Format("Generating documentation for {0}.", project.ProjectDescription));
                _documentationGenerator.GenerateDocumentation(database, databaseName, folder.FullPath);
                // Until this rewrite the pages show the details of the temporary database they
                // were generated from; afterwards they show serverName and databaseName.
                _docHtmlRewriter.UpdateHtml(folder.FullPath, serverName, databaseName);
                _log.Info("Documentation created successfully.");

                return _schemaDocumentationFactory.Create(folder.FullPath);
            }
        }
    }
}
